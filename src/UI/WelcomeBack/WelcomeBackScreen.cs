/*
 * Decides on start whether to offer an idle reward based on the time since the last collection.
 * That time is persisted through DataSave. The first run, or a gap shorter than the minimum,
 * restamps the time and hides the screen. Otherwise the reward is computed from UpgradeMenu's
 * earnings and handed to the plain and rewarded buttons. When either button sends OnCollected, the
 * time is stamped again and the screen hides.
 */
using System;
using AlreNor.Services.CustomUserData;
using UI.Upgrade;
using UnityEngine;

namespace UI.WelcomeBack
{
    public class WelcomeBackScreen : MonoBehaviour
    {
        UpgradeMenu upgradeMenu;

        /// <summary>
        /// A stored value of zero ticks is the default, meaning no collection time has ever been
        /// saved.
        /// </summary>
        bool IsFirstRun => LastCollectedTime == new DateTime(0);

        DateTime LastCollectedTime
        {
            get => DataSave.Get("LastCollectedTime", new DateTime(0));
            set => DataSave.Set("LastCollectedTime", value);
        }

        [SerializeField] float minimumHoursBeforeReward = 1;
        [SerializeField] float maximumCumulativeHours = 6;

        void Start()
        {
            if (IsFirstRun)
            {
                LastCollectedTime = DateTime.Now;
                CancelWelcomeBack();
                return;
            }

            // Cancelling also restamps the time, so short absences restart the idle timer instead
            // of adding up.
            var time = DateTime.Now - LastCollectedTime;
            if (time.TotalHours < minimumHoursBeforeReward)
            {
                CancelWelcomeBack();
                return;
            }

            upgradeMenu = FindObjectOfType<UpgradeMenu>();
            var reward = ComputeReward((float) time.TotalHours);
            SetupButtons(reward);
        }

        int ComputeReward(float hours)
        {
            // emulates rank 5
            var rankEarning = upgradeMenu.ComputeEarning(1, 5, true);
            // The hours are clamped, so with an earning of 40 per hour and 10 hours away, the
            // maximum of 6 gives 240.
            hours = Mathf.Clamp(hours, minimumHoursBeforeReward, maximumCumulativeHours);
            return (int) (rankEarning * hours);
        }

        void CancelWelcomeBack()
        {
            LastCollectedTime = DateTime.Now;
            gameObject.SetActive(false);
        }

        void SetupButtons(int reward)
        {
            GetComponentInChildren<WelcomeBackCollectButton>().SetReward(reward, upgradeMenu);
            // The rewarded button offers twice the reward; the amount display is optional and
            // shows the plain reward.
            GetComponentInChildren<WelcomeBackRewardedCollectButton>().SetReward(reward * 2, upgradeMenu);
            var amountDisplay = GetComponentInChildren<WelcomeBackAmountDisplay>();
            if (amountDisplay != null)
                amountDisplay.SetReward(reward);
        }

        public void OnCollected()
        {
            LastCollectedTime = DateTime.Now;
            gameObject.SetActive(false);
        }
    }
}
