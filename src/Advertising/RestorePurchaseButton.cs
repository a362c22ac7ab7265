/*
 * Destroys its GameObject during Awake whenever the first AdvertisingBehaviour found has
 * IsLastMinuteHackNoAdsEnabled set.
 */
using UnityEngine;

namespace Advertising
{
    public class RestorePurchaseButton : MonoBehaviour
    {
        private void Awake()
        {
            var advertisingBehaviour = FindObjectOfType<AdvertisingBehaviour>();
            if (advertisingBehaviour.IsLastMinuteHackNoAdsEnabled)
            {
                Destroy(gameObject);
            }
        }
    }
}
