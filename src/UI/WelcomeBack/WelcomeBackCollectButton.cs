/*
 * Collects the plain welcome-back reward. The button stays disabled until SetReward supplies the
 * amount and the menu that receives it.
 */
using UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;

namespace UI.WelcomeBack
{
    [RequireComponent(typeof(Button))]
    public class WelcomeBackCollectButton : MonoBehaviour
    {
        void Awake()
        {
            GetComponent<Button>().interactable = false;
        }

        public void SetReward(int reward, UpgradeMenu upgradeMenu)
        {
            var button = GetComponent<Button>();
            button.interactable = true;
            button.onClick.AddListener(() =>
            {
                // Disabled before collecting, so a second click cannot pay twice. OnCollected then
                // lets WelcomeBackScreen record the time and hide.
                button.interactable = false;
                upgradeMenu.Collect(reward);
                SendMessageUpwards("OnCollected");
            });
        }
    }
}
