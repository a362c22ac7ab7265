/*
 * Shows the saved money as formatted text. It fills once on Awake, and again whenever something
 * calls RefreshDisplay on it, such as UpgradeMenu's broadcast.
 */
using AlreNor.Tools.Extensions;
using UI.Upgrade;
using UI.WelcomeBack;
using UnityEngine;

namespace UI.Upgrade
{
    public class MoneyDisplay : MonoBehaviour
    {
        private void Awake()
        {
            RefreshDisplay();
        }

        public void RefreshDisplay()
        {
            float money = UpgradeMenu.Money;
            GetComponent<UnityEngine.UI.Text>().text = MoneyFormatter.Format(money);
        }
    }
}
