/*
 * Offers the doubled welcome-back reward in exchange for a rewarded ad. SetReward stores the
 * amount and wires the click. The click disables the button and requests an ad. A completed ad
 * pays the full stored amount. A null token or a failed ad pays half of it, which is the plain
 * reward. Either way OnCollected is sent up to the screen.
 */
using FX;
using AlreNor.Libs.JSON;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.Security;
using AlreNor.Tools.Extensions;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;

namespace UI.WelcomeBack
{
    public class WelcomeBackRewardedCollectButton : MonoBehaviour
    {
        int amount;

        [SerializeField] Text priceText;

        public void SetReward(int reward, UpgradeMenu upgradeMenu)
        {
            amount = reward;
            GetComponent<Button>().onClick.AddListener(() => OnClicked(upgradeMenu));
            priceText.text = MoneyFormatter.Format(reward);
        }

        void OnClicked(UpgradeMenu upgradeMenu)
        {
            var button = GetComponent<Button>();
            // Disabled at once so the ad cannot be requested twice; this button is never
            // re-enabled.
            button.interactable = false;
            GameEvents.OpenMenu("adstime");

            var promiseAdSeen = AdsCenter.Instance.DisplayRewarded();
            promiseAdSeen.Then(token => OnAdSeen(token, upgradeMenu));
            // A failed ad still pays the half amount and closes the screen.
            promiseAdSeen.Catch(exception =>
            {
                OnAdFailed(upgradeMenu);
                SendMessageUpwards("OnCollected");
            });

            Haptic.Heavy();
        }

        void OnAdSeen(ActionToken token, UpgradeMenu upgradeMenu)
        {
            if (token == null)
                OnAdFailed(upgradeMenu);
            else
                upgradeMenu.Collect(amount);
            SendMessageUpwards("OnCollected");
        }

        void OnAdFailed(UpgradeMenu upgradeMenu)
        {
            // The stored amount is already doubled, so a reward of 240 shown here as 480 pays 240
            // on failure.
            upgradeMenu.Collect((int) (amount / 2f));
        }
    }
}
