/*
 * Opens the ad consent pop-up when the attached button is clicked, and turns the button off once a
 * "gamestart" event arrives.
 */
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Ads;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Button))]
    public class PrivacySettingsButton : MonoBehaviour
    {
        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(OnClicked);
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", gameObject, b =>
            {
                // The event's bool value is ignored, so any "gamestart" event disables the button.
                GetComponent<Button>().interactable = false;
            }, null);
        }

        private void OnClicked()
        {
            AdsCenter.Instance.ShowGDPRPopUp(true, "settings");
        }
    }
}
