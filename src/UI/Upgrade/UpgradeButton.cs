/*
 * Drives one upgrade button through two modes. In coin mode a click buys the upgrade with saved
 * money. When the upgrade becomes unaffordable, a one second cooldown rewires the button to
 * rewarded mode, where a click shows a rewarded ad and a completed ad grants the upgrade for free.
 * Every purchase goes through UpgradeMenu, then spawns the upgrade effects on the player and
 * notifies parent objects. Interactability is recomputed in RefreshDisplay, which UpgradeMenu
 * reaches by broadcast after each purchase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FX;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Tools.Extensions;
using Gameplay.Player;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Upgrade
{
    public class UpgradeButton : MonoBehaviour
    {
        const float Cooldown = 1;
        [SerializeField] List<ParticleSystem> fx = new List<ParticleSystem>();
        [SerializeField] UpgradeMenu.Upgrade upgrade;
        UpgradeMenu upgradeMenu;
        Button button;
        bool isRewardedMode;
        Animator animator;
        bool isClicked;

        void Awake()
        {
            button = GetComponent<Button>();
            animator = GetComponent<Animator>();
            upgradeMenu = GetComponentInParent<UpgradeMenu>();
            RefreshDisplay();

            button.onClick.AddListener(CoinButtonClick);

            // Both subscriptions end when this object is destroyed; once the game starts, the
            // button stays disabled.
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("reset_player", gameObject, PlayerReset);
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", gameObject,
                b => button.interactable = false);
        }

        void PlayerReset(bool obj)
        {
            // Replaces the serialized effects with the player's own particle systems, inactive
            // ones included, whose names contain "Upgrade".
            fx = Snowboarder.Player()
                .GetComponentsInChildren<ParticleSystem>(true)
                .ToList()
                .FindAll(p => p.name.Contains("Upgrade"));
        }

        void CoinButtonClick()
        {
            Purchased();
        }

        [ContextMenu("Refresh")]
        public void RefreshDisplay()
        {
            // In rewarded mode the button stays disabled while an ad is in progress (isClicked)
            // and until an ad is ready.
            if (isRewardedMode)
            {
                button.interactable = !isClicked && IsRewardedReady();
            }
            else
            {
                bool purchasable = upgradeMenu.IsPurchasable(upgrade);
                button.interactable = purchasable;
                if (!purchasable)
                {
                    // isRewardedMode is set at once, so any refresh during the one second cooldown
                    // already uses the rewarded-mode rules.
                    TriggerCooldown();
                }
            }
        }

        void TriggerCooldown()
        {
            isRewardedMode = true;
            // Stops any pending cooldown, so repeated refreshes restart the one second wait
            // instead of stacking.
            StopAllCoroutines();
            StartCoroutine(ChangeToRewardedMode());
        }

        IEnumerator ChangeToRewardedMode()
        {
            yield return new WaitForSeconds(Cooldown);

            // Raises animator layer 1 to full weight and replaces the coin listener with the ad
            // listener. The switch is one-way within this component.
            animator.SetLayerWeight(1, 1);
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(RewardedButtonClick);
            button.interactable = true;
        }

        void RewardedButtonClick()
        {
            // Set before the ad request so that refreshes during the ad keep the button disabled.
            isClicked = true;

            GameEvents.OpenMenu("adstime");
            Debug.Log("Try Display Rewarded Upgrade");
            var promiseAdSeen = AdsCenter.Instance.DisplayRewarded();
            promiseAdSeen.Then(AdSeen);
            promiseAdSeen.Catch(exception => AdFailed());
            // The "adstime" menu opened above is swapped back to "mainmenu" whether the ad
            // succeeds or fails.
            promiseAdSeen.Finally(() => { GameEvents.OpenMenu("mainmenu"); });
        }

        void AdSeen(JSONNode token)
        {
            isClicked = false;
            // A null token counts as a failed ad, so the upgrade is granted only for a non-null
            // result.
            if (token != null)
            {
                Purchased(true);
            }
            else
                AdFailed();
        }

        void AdFailed()
        {
            isClicked = false;
            // Clears the click lock and re-evaluates, so the button re-enables once another ad is
            // ready.
            RefreshDisplay();
        }

        static bool IsRewardedReady()
        {
            // Asking for a load when no ad is ready lets a later refresh find one; with no
            // AdsCenter instance the result is false.
            if (AdsCenter.Instance != null && !AdsCenter.Instance.IsRewardedReady)
            {
                AdsCenter.Instance.LoadRewarded();
            }

            return AdsCenter.Instance != null && AdsCenter.Instance.IsRewardedReady;
        }

        void Purchased(bool forFree = false)
        {
            // forFree skips the money deduction; the upgrade level still rises by one.
            GetComponentInParent<UpgradeMenu>().PurchaseUpgrade(upgrade, forFree);
            var player = Snowboarder.Player();
            SpawnFx(player);
            player.OnUpgrade();

            // Lets parents such as the upgrade screen react to the new balance.
            gameObject.SendMessageUpwards("OnMoneyChanged");
            Haptic.Heavy();
        }

        void SpawnFx(Component player)
        {
            foreach (var p in fx)
            {
                // Null or destroyed entries in the list are skipped.
                if (p == null)
                    continue;
                // Each effect is cloned under the player and activated, since the source objects
                // may be inactive.
                var t = Instantiate(p, player.transform);
                t.gameObject.SetActive(true);
            }
        }
    }
}
