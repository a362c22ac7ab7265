/*
 * A Button-driven tab. Clicks go to one static callback shared by every tab, and Toggle stores
 * IsShown and calls the OnShow or OnHide hook that subclasses override.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyUtils.EasyUpgradeWindow
{
    [RequireComponent(typeof(Button))]
    public class Tab : MonoBehaviour
    {
        /// <summary>
        /// UpgradeWindow.Awake assigns this rather than adding to it, so the most recently awoken
        /// window handles every tab's click.
        /// </summary>
        internal static UnityEngine.Events.UnityAction<Tab> onClick;

        [SerializeField] internal GameObject toggledObj;

        public bool IsShown { get; private set; }

        private Button _button;

        private void Awake()
        {
            _button = GetComponent<Button>();
            _button.transition = Selectable.Transition.None;
            _button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            if (onClick != null) onClick.Invoke(this);
        }

        internal void Toggle(bool value)
        {
            IsShown = value;
            if (value)
                OnShow();
            else
                OnHide();
        }

        protected virtual void OnShow() { }
        protected virtual void OnHide() { }

        /// <summary>
        /// An editor reset turns off the button's built-in transition, as Awake does at runtime.
        /// </summary>
        private void Reset()
        {
            Button button = GetComponent<Button>();
            if (button != null)
            {
                button.transition = Selectable.Transition.None;
            }
        }
    }
}
