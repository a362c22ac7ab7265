/*
 * Configures the click action of an end-of-race button. Each Setup method adds a listener, so
 * calling two of them on one button runs both actions. The actions are opening the loot box scene,
 * skipping the level, collecting a reward, or showing an ad before returning to the main scene.
 */
using LevelDesign;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.DevTools.EventListener;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;

namespace UI.GameOver
{
    [RequireComponent(typeof(Button))]
    public class CollectButton : MonoBehaviour
    {
        public void SetupAsOpenLootBox()
        {
            Button button = GetComponent<Button>();
            
            button.onClick.AddListener(MenuDirector.GoToLootBoxScene);
        }
        
        public void SetupAsSkip()
        {
            Button button = GetComponent<Button>();
            
            button.onClick.AddListener(() =>
            {
                LevelBuilder.SkipLevel();
                
                MenuDirector.GoToMainScene();
            });
        }
        
        /// <summary>
        /// Disables the button first so a second click cannot collect twice. Losing a special level
        /// also skips it, so the next load moves past it.
        /// </summary>
        public void SetReward(int amount, bool isVictory)
        {
            Button button = GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                button.interactable = false;
                UpgradeMenu.HasCollectedMoney = true;
                EventListenerCenter.Default.Trigger("non_rewarded_collect", true);
                
                MenuDirector menu = GetComponentInParent<MenuDirector>();
                menu.Collect(amount);
                
                MenuDirector.ReloadScene(isVictory);
                
                if (LevelBuilder.IsSpecialLevel && !isVictory)
                {
                    LevelBuilder.SkipLevel();
                }
            });
        }

        public void SetupAsContinue()
        {
            Button button = GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                // The main scene loads whether the ad succeeds or fails.
                AdsCenter.Instance.DisplayEndGameInterstitial()
                    .Then(result => MenuDirector.GoToMainScene())
                    .Catch(err => MenuDirector.GoToMainScene());
            });
        }
    }
}
