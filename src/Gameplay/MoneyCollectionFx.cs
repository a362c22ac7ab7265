/*
 * Batches rapid coin pickups into one "+N" popup. Each pickup spawns a particle copy and restarts
 * a delay. Only when minimumDelay passes with no new coin does the popup show the total, after
 * which the count resets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay
{
    public class MoneyCollectionFx : MonoBehaviour
    {
        [SerializeField] private ParticleSystem fx;
        [SerializeField] private Animator coinWonAnimator;
        [SerializeField] private float minimumDelay;
        int collectedCoins;
        
        public void OnCoinCollected()
        {
            SpawnParticles();
            CountCoins();
        }

        void CountCoins()
        {
            this.collectedCoins++;
            // Restarting the coroutine extends the wait: coins at 0 s and 0.2 s with a 0.5 s delay
            // show "+2" at 0.7 s.
            StopAllCoroutines();
            StartCoroutine(TriggerFx());
        }

        IEnumerator TriggerFx()
        {
            // A scaled wait, so it stalls while the time scale is 0.
            yield return new WaitForSeconds(this.minimumDelay);
            coinWonAnimator.GetComponentInChildren<Text>(true).text = $"+{collectedCoins}";
            coinWonAnimator.Play("CoinCollect", 0, 0);
            collectedCoins = 0;
        }

        void SpawnParticles()
        {
            // Copies the template under the template's own parent; the template itself can stay
            // inactive.
            var particleSystem = Instantiate(fx, fx.transform.parent);
            particleSystem.gameObject.SetActive(true);
        }
    }
}
