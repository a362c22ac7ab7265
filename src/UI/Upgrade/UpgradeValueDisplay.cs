/*
 * Displays an upgrade's level as a value between min and max, with a unit, to one decimal place.
 */
using UnityEngine;

namespace UI.Upgrade
{
    public class UpgradeValueDisplay : MonoBehaviour
    {
        [SerializeField] UpgradeMenu.Upgrade type;
        [SerializeField] string unit;
        [SerializeField] float min;
        [SerializeField] float max;

        void Awake()
        {
            RefreshDisplay();
        }

        public void RefreshDisplay()
        {
            var upgradeMenu = GetComponentInParent<UpgradeMenu>();
            var level = upgradeMenu.GetUpgradeLevel(type);
            // A level of 25 gives a progress of 0.5, so the midpoint of min and max is shown.
            // Levels above 50 go past max because nothing clamps them.
            var progress = level / 50f;
            GetComponent<UnityEngine.UI.Text>().text = string.Format("{0:F1}{1}", progress * (max - min) + min, unit);
        }
    }
}
