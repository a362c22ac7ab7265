/*
 * Coin pickup: the first trigger entry by a Player-tagged collider collects it. It then notifies
 * the player's MoneyCollectionFx, plays its particles, raises "coin_collect", waits for the
 * "OnCollected" animation and destroys itself.
 */
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Tools.Extensions;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Gameplay
{
    public class CollectibleCoin : MonoBehaviour
    {
        bool isCollected;
        
        /// <summary>
        /// Unity runs an IEnumerator OnTriggerEnter as a coroutine, which lets the coin wait for
        /// its animation before it is destroyed.
        /// </summary>
        IEnumerator OnTriggerEnter(Collider other)
        {
            {
                if (isCollected)
                {
                    yield break;
                }

                if (!other.gameObject.CompareTag("Player"))
                {
                    yield break;
                }

                // Set before the wait, so triggers during the animation are ignored.
                isCollected = true;
                
                // The collider's object or one of its children must carry MoneyCollectionFx.
                other.GetComponentInChildren<MoneyCollectionFx>().OnCoinCollected();

                ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particleSystems.Length; i++)
                {
                    ParticleSystem particleSystem = particleSystems[i];
                    particleSystem.Play();
                }
                EventListenerCenter.Default.Trigger("coin_collect", true);
                yield return GetComponent<Animator>().PlayAndWaitAnimationEnd("OnCollected");
                
                Destroy(this.gameObject);
            }
        }
    }
}
