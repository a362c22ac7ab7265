/*
 * Shows the current price of one upgrade without a currency sign. It refreshes on Awake and
 * through UpgradeMenu's RefreshDisplay broadcast.
 */
using UnityEngine;

namespace UI.Upgrade
{
    public class UpgradePriceDisplay : MonoBehaviour
    {
        [SerializeField] UpgradeMenu.Upgrade upgrade;

        void Awake()
        {
            RefreshDisplay();
        }

        /// <summary>
        /// Private, but UpgradeMenu's BroadcastMessage still reaches it after each purchase.
        /// </summary>
        void RefreshDisplay()
        {
            var price = GetComponentInParent<UpgradeMenu>().GetUpgradePrice(upgrade);
            GetComponent<UnityEngine.UI.Text>().text = MoneyFormatter.FormatWithoutCurrencySign(price);
        }
    }
}
