/*
 * Holds the upgrade economy. Money, upgrade levels and the collected-money flag are stored through
 * DataSave, so they persist between sessions. Prices and effects come from AnimationCurves sampled
 * at the saved level. Buying an upgrade deducts money, raises the level, broadcasts RefreshDisplay
 * to child displays and fires analytics and an "upgrade_bought" event. On "gamestart" the menu
 * hides and applies the upgrade effects to the player once. Money can also be added statically
 * from outside the scene; the flag this sets triggers the wallet animation on the next Awake.
 */
using System.Collections;
using System.Linq;
using Gameplay.Player;
using LevelDesign;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace UI.Upgrade
{
    public class UpgradeMenu : MonoBehaviour
    {
        public enum Upgrade
        {
            Speed,
            Boost,
            Earning
        }

        /// <summary>
        /// The highest of the three current upgrade prices. It is updated only in Awake's
        /// collected-money branch.
        /// </summary>
        public static int maxUpgradePrice;

        [SerializeField] AnimationCurve upgradePrice;
        [SerializeField] AnimationCurve upgradeEffect;
        [SerializeField] AnimationCurve rewardCurve;
        [SerializeField] Animator walletAnimator;
        [SerializeField] float minSpeed;
        [SerializeField] float maxSpeed;
        [SerializeField] ParticleSystem moneyRain;

        bool isQuitting;

        public static bool HasCollectedMoney
        {
            // Only this class reads the flag; StaticCollect sets it and Awake clears it.
            private get => DataSave.Get("hasCollectedMoney", false);
            set => DataSave.Set("hasCollectedMoney", value);
        }

        public static float Money
        {
            // Stored as an int, so setting 12.7 saves 12.
            get => DataSave.Get("money", 0);
            private set => DataSave.Set("money", (int) value);
        }

        void Awake()
        {
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", gameObject,
                GameStart);

            // The wallet animation and money rain play only when money was added through
            // StaticCollect while this menu did not exist.
            if (!HasCollectedMoney)
                return;

            MoneyChanged();
            moneyRain.gameObject.SetActive(true);
            HasCollectedMoney = false;
            UpdateMaxUpgradePrice();
        }

        void UpdateMaxUpgradePrice()
        {
            maxUpgradePrice = EnumUtils.GetValuesAsList<Upgrade>()
                .Max(x => GetUpgradePrice(x));
        }

        void MoneyChanged()
        {
            if (walletAnimator.gameObject.activeInHierarchy)
                walletAnimator.Play("MoneyEarn", 0, 0f);
        }

        void OnValidate()
        {
        }

        void GameStart(bool obj)
        {
            // isQuitting makes repeated "gamestart" events apply the upgrades only once.
            if (isQuitting)
                return;
            StartCoroutine(Hide());
            isQuitting = true;
            ApplyUpgrade();
        }

        IEnumerator Hide()
        {
            var animator = GetComponent<Animator>();
            yield return animator.PlayAndWaitAnimationEnd("Start");
            gameObject.SetActive(false);
        }

        void ApplyUpgrade()
        {
            var snowboarder = Snowboarder.Player();
            // The Boost and Speed levels are sampled on the same upgradeEffect curve, giving
            // multipliers.
            var boost = upgradeEffect.Evaluate(GetUpgradeLevel(Upgrade.Boost));
            var speed = upgradeEffect.Evaluate(GetUpgradeLevel(Upgrade.Speed));
            snowboarder.ForwardMaximumSpeed = ComputeSpeedChange();
            // The HiveMind bonus is divided by the speed multiplier, while the booster duration is
            // multiplied by the boost multiplier.
            Object.FindObjectOfType<HiveMind>().bonusSpeedAfterCheating /= speed;
            snowboarder.BoosterDuration *= boost;
        }

        float ComputeSpeedChange()
        {
            var speed = upgradeEffect.Evaluate(GetUpgradeLevel(Upgrade.Speed));
            var lastKeyFrame = upgradeEffect.keys[upgradeEffect.keys.Length - 1];
            var firstKeyFrame = upgradeEffect.keys[0];
            var maxSpeedUpgrade = lastKeyFrame.value;
            var minSpeedUpgrade = firstKeyFrame.value;
            var deltaUpgrade = maxSpeedUpgrade - minSpeedUpgrade;
            // Normalises the curve value between the first and last key values, then maps it onto
            // minSpeed to maxSpeed. For example, with first key 1, last key 3 and a current value
            // of 2, speedUpgrade is 0.5, so the result is the midpoint of minSpeed and maxSpeed.
            var speedUpgrade = (speed - minSpeedUpgrade) / deltaUpgrade;

            return speedUpgrade * (maxSpeed - minSpeed) + minSpeed;
        }

        public int GetUpgradePrice(Upgrade type)
        {
            // The curve value at the current level is truncated, so 149.9 becomes 149.
            return (int) upgradePrice.Evaluate(GetUpgradeLevel(type));
        }

        public int GetUpgradeLevel(Upgrade type)
        {
            // Levels are stored per type under keys like "upgrade_Speed_level" and default to 0.
            return DataSave.Get($"upgrade_{type}_level", 0);
        }

        void SetUpgradeLevel(Upgrade type, int value)
        {
            DataSave.Set($"upgrade_{type}_level", value);
        }

        public bool CanPurchaseAnyUpgrade()
        {
            foreach (var upgrade in EnumUtils.GetValuesAsList<Upgrade>())
            {
                if (IsPurchasable(upgrade))
                    return true;
            }

            return false;
        }

        public bool IsPurchasable(Upgrade type)
        {
            // Affordable when the price is at most the current money; equal counts as affordable.
            return GetUpgradePrice(type) <= Money;
        }

        public void PurchaseUpgrade(Upgrade upgrade, bool forFree)
        {
            // The price is read at the current level before the increment, so the buyer pays the
            // old level's price.
            var currentLevel = GetUpgradeLevel(upgrade);
            var priceToPay = GetUpgradePrice(upgrade);

            if (!forFree)
                Money -= priceToPay;
            SetUpgradeLevel(upgrade, currentLevel + 1);

            // Reaches child components that have RefreshDisplay, including private ones, so
            // prices, values and buttons update.
            gameObject.BroadcastMessage("RefreshDisplay");

            AnalyticsCenter.SendEvent($"upgrade:{upgrade}:{currentLevel + 1}",
                AnalyticsCenter.PROVIDERS.UNITY
                | AnalyticsCenter.PROVIDERS.FACEBOOK
                | AnalyticsCenter.PROVIDERS.WEB_GL
                | AnalyticsCenter.PROVIDERS.ANSWERS
                | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS
                | AnalyticsCenter.PROVIDERS.FIREBASE);

            EventListenerCenter.Default.Trigger("upgrade_bought", currentLevel + 1);
        }

        public int ComputeEarning(float raceProgress, int rank, bool isVictory)
        {
            // A progress of at least 0.9 pays the full base reward; below that, the base is scaled
            // by progress. Victory multiplies by 10, 5 or 2 for ranks 1 to 3, and the Earning
            // upgrade curve applies last. For example, with a base of 100, progress 1, a rank 2
            // victory and a multiplier of 1.2: 100 × 5 × 1.2 = 600.
            var countsAsFinished = raceProgress >= 0.9f;

            var money = rewardCurve.Evaluate(LevelBuilder.CurrentLevelIndex);
            if (!countsAsFinished)
                money *= raceProgress;
            if (isVictory && rank == 1)
                money *= 10;
            if (isVictory && rank == 2)
                money *= 5;
            if (isVictory && rank == 3)
                money *= 2;

            money *= upgradeEffect.Evaluate(GetUpgradeLevel(Upgrade.Earning));
            return (int) money;
        }

        public void CollectMoney(int amount)
        {
            PrivateCollect(amount);
        }

        public void Collect(int amount)
        {
            PrivateCollect(amount);
            // The refresh broadcast is skipped while the menu is inactive; the displays refresh on
            // their own Awake.
            if (isActiveAndEnabled && gameObject.activeInHierarchy)
                gameObject.BroadcastMessage("RefreshDisplay");
        }

        void PrivateCollect(int amount)
        {
            MoneyChanged();
            // moneyRain may be unassigned, so it is checked here, unlike in Awake.
            if (moneyRain != null)
                moneyRain.gameObject.SetActive(true);
            Money += amount;
        }

        public static void StaticCollect(int amount)
        {
            // Usable without a menu instance; setting the flag makes the next menu Awake play the
            // wallet feedback.
            Money += amount;
            HasCollectedMoney = true;
        }
    }
}
