/*
 * Removes its own button when AdvertisingBehaviour reports the shield as purchased or has
 * IsLastMinuteHackNoAdsEnabled set. It wires the click to OnClicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Advertising
{
    [RequireComponent(typeof(Button))]
    public class NoBannerButton : MonoBehaviour
    {
        private AdvertisingBehaviour advertisingBehaviour;

        private void Awake()
        {
            // Takes the first AdvertisingBehaviour found and dereferences it without a check, so
            // one must exist when Awake runs.
            advertisingBehaviour = FindObjectOfType<AdvertisingBehaviour>();
            if (advertisingBehaviour.IsAdShieldPurchased || advertisingBehaviour.IsLastMinuteHackNoAdsEnabled)
            {
                Destroy(gameObject);
            }
            
            GetComponent<Button>().onClick.AddListener(OnClicked);
        }

        private void OnClicked()
        {
        }
    }
}
