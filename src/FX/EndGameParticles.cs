/*
 * Starts this GameObject's particle system when a "victory" event carries true, meaning the finish
 * line was reached; a false payload leaves it off.
 */
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

namespace FX
{
    public class EndGameParticles : MonoBehaviour
    {
        void Awake()
        {
            EventListenerCenter.Default
                .SubscribeUntilDestroy<bool>("victory", this.gameObject, OnGameOver);
        }

        void OnGameOver(bool hasReachedFinishLine)
        {
            if (!hasReachedFinishLine)
            {
                return;
            }

            var particleSystem = GetComponent<ParticleSystem>();
            particleSystem.enableEmission = true;
            // Passing true also plays any child particle systems.
            particleSystem.Play(true);
        }
    }
}
