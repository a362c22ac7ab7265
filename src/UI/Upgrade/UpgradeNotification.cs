/*
 * Shows or hides a badge (its child image and text) every frame. The badge is visible only when
 * its parent tab is not shown and at least one upgrade is affordable.
 */
using EasyUtils.EasyUpgradeWindow;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Upgrade
{
    public class UpgradeNotification : MonoBehaviour
    {
        private Tab tab;
        private UpgradeMenu upgradeMenu;
        private Image image;
        private Text text;

        /// <summary>
        /// Mirrors the parent Tab, so the badge hides while the upgrade tab itself is open.
        /// </summary>
        protected bool IsShown => tab.IsShown;

        void Start()
        {
            text = GetComponentInChildren<Text>(true);
            image = GetComponentInChildren<Image>(true);
            tab = GetComponentInParent<Tab>();
            upgradeMenu = GetComponentInParent<UpgradeMenu>();
            RefreshDisplay();
        }

        protected void Update()
        {
            // Polled each frame, so the badge follows money changes without needing a broadcast.
            RefreshDisplay();
        }

        void RefreshDisplay()
        {
            SetDisplay(ShouldDisplay());
        }

        /// <summary>
        /// Virtual, so subclasses can change the visibility rule.
        /// </summary>
        protected virtual bool ShouldDisplay()
        {
            return !IsShown && upgradeMenu.CanPurchaseAnyUpgrade();
        }

        void SetDisplay(bool display)
        {
            image.enabled = display;
            text.enabled = display;
        }
    }
}
