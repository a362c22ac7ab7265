/*
 * Hides its GameObject as soon as a "victory" event arrives, whatever the bool payload is.
 */
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

namespace FX
{
    public class DisappearingObject : MonoBehaviour
    {
        void Awake()
        {
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", this.gameObject, (b) =>
            {
                this.gameObject.SetActive(false);
            });
        }
    }
}
