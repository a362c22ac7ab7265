using UnityEngine;
using UnityEngine.UI;

namespace EasyUtils.EasyUpgradeWindow
{
    [RequireComponent(typeof(Button))]
    public class Tab : MonoBehaviour
    {
        /// <summary>
        /// Static, so every Tab reports to whichever UpgradeWindow assigned it most recently.
        /// </summary>
        internal static UnityEngine.Events.UnityAction<Tab> onClick;

        [SerializeField] internal GameObject toggledObj;

        public bool IsShown { get; private set; }

        private Button _togglebttn;

        private void Awake()
        {
            _togglebttn = GetComponent<Button>();
            // Transitions are turned off so the button's own visuals do not interfere with the
            // tab's shown/hidden look.
            _togglebttn.transition = Selectable.Transition.None;
            _togglebttn.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            if (onClick != null) onClick.Invoke(this);
        }

        /// <summary>
        /// Subclasses react through OnShow and OnHide.
        /// </summary>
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

        private void Reset()
        {
            Button _tabbutton = GetComponent<Button>();
            if (_tabbutton != null)
            {
                _tabbutton.transition = Selectable.Transition.None;
            }
        }
    }
}
