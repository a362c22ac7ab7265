/*
 * Stays hidden until "on_challenge_completed" fires, then shows itself filled with the challenge
 * that the event carries.
 */
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

namespace Challenges
{
    public class InGameChallengePopup : ChallengePopup
    {
        private void Awake()
        {
            EventListenerCenter.Default.SubscribeUntilDestroy<Challenge>("on_challenge_completed", gameObject, OnChallengeCompleted);

            gameObject.SetActive(false);
        }

        private void OnChallengeCompleted(Challenge challenge)
        {
            gameObject.SetActive(true);
            FillContent(challenge);
        }
    }
}
