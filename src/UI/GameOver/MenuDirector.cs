using System.Linq;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.MetaGame.Shop;
using Gameplay;
using LevelDesign;
using UI.InGame;
using UI.Shop;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UI.GameOver
{
    /// <summary>
    /// Ends the race on the first "victory": shows FinishLineMenu with the player's rank after a
    /// win or FallMenu after a loss, hands the earning to the displays and collect buttons, and
    /// sends the camera's picture as "screenshot". A won special race unlocks the next skin.
    /// </summary>
    public class MenuDirector : MonoBehaviour
    {
        private const string ProgressionScene = "Progression";
        private const string LootBoxScene = "LootBox";

        [SerializeField] private UpgradeMenu upgradeMenu;
        [SerializeField] private FinishLineMenu finishLineMenu;
        [SerializeField] private FallMenu fallMenu;
        [SerializeField] private CollectButton[] collectButtons;
        [SerializeField] private CollectButton[] continueButtons;
        [SerializeField] private CollectButton[] skipButtons;
        [SerializeField] private CollectButton[] lootBoxButtons;
        private bool isGameOver;
        private bool isSpecialRace;

        private void Awake()
        {
            // Read before any "victory", since LevelBuilder's own handler moves the level index on.
            isSpecialRace = LevelBuilder.IsSpecialLevel;
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", gameObject, GameOver);
        }

        private void GameOver(bool isVictory)
        {
            // Buttons get their listeners once, so a later "victory" of the same race is ignored.
            if (isGameOver) return;
            isGameOver = true;

            int rank = RankIndicator.PlayerRank;
            if (isVictory) finishLineMenu.Rank = rank;
            (isVictory ? finishLineMenu.gameObject : fallMenu.gameObject).SetActive(true);

            int earning = upgradeMenu.ComputeEarning(RaceProgressIndicator.CurrentProgress, rank, isVictory);
            foreach (var display in GetComponentsInChildren<EndOfRaceEarningDisplay>(true)) display.SetReward(earning);
            foreach (var button in collectButtons) button.SetReward(earning, isVictory);
            foreach (var button in continueButtons) button.SetupAsContinue();
            foreach (var button in skipButtons) button.SetupAsSkip();
            foreach (var button in lootBoxButtons) button.SetupAsOpenLootBox();
            if (isVictory && isSpecialRace) UnlockNextSkin();

            // Raised after the menu is shown, so the PhotoScreen inside it is awake to hear it.
            EventListenerCenter.Default.Trigger("screenshot", TakePicture());
        }

        /// <summary>
        /// The special race's prize: the first skin, in the catalogue's order, that the player does
        /// not own yet (none left: nothing).
        /// </summary>
        private static void UnlockNextSkin()
        {
            ShopController.GetCategory("skin").Done(category =>
            {
                var skin = category.GetOrderedProducts().FirstOrDefault(p => !p.IsOwned);
                if (skin == null) return;
                ShopMenu.UnlockSkin(skin.ProductId);
                ShopMenu.hasUnlockedNewSkin = true;
            });
        }

        private static RenderTexture TakePicture()
        {
            var camera = FindObjectOfType<GameCamera>().Camera;
            var picture = new RenderTexture(Screen.width, Screen.height, 24);
            camera.targetTexture = picture;
            camera.Render();
            camera.targetTexture = null;
            return picture;
        }

        /// <summary>
        /// Pays through UpgradeMenu, hidden during the race, which shows the gain when it next wakes.
        /// </summary>
        public void Collect(int amount) => UpgradeMenu.StaticCollect(amount);

        /// <summary>
        /// After a win the progression screen comes between races; after a loss the race restarts.
        /// </summary>
        public static void ReloadScene(bool isVictory)
        {
            if (isVictory) SceneManager.LoadScene(ProgressionScene);
            else GoToMainScene();
        }

        public static void GoToMainScene() => SceneManager.LoadScene(0);

        public static void GoToLootBoxScene() => SceneManager.LoadScene(LootBoxScene);
    }
}
