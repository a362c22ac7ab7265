/*
 * Raises "victory" with true once the player's z passes this object's z. It stops checking after
 * any "victory" event, whichever object raised it.
 */
using AlreNor.Services.DevTools.EventListener;
using Gameplay.Player;
using UnityEngine;

namespace Gameplay
{
    public class FinishLine : MonoBehaviour
    {
        bool isGameOver;
        
        void Awake()
        {
            EventListenerCenter.Default
                .SubscribeUntilDestroy<bool>("victory", this.gameObject, GameOver);
        }

        void Update()
        {
            var playerPosition = Snowboarder.Player().transform.position;
            if (playerPosition.z > transform.position.z)
            {
                // Repeats each frame until GameOver, subscribed to this same event, disables the
                // component.
                EventListenerCenter.Default.Trigger("victory", true);
            }
        }

        void GameOver(bool isVictory)
        {
            if (isGameOver)
            {
                return;
            }

            this.enabled = false;
            isGameOver = true;
        }
    }
}
