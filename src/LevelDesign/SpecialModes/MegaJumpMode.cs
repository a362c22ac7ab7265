/*
 * Special mode that multiplies booster speed and duration by 5. It does this once for every
 * snowboarder on creation, then again for the player on each reset_player event, which also turns
 * off the rotor's land boost. For example, a boost of 10 becomes 50 on creation and 250 after one
 * reset.
 */
using Gameplay.Player;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

namespace LevelDesign.SpecialModes
{
    public class MegaJumpMode : MonoBehaviour
    {
        private const int Multiplier = 5;
        
        private void Awake()
        {
            Apply();
            
            EventListenerCenter.Default.SubscribeUntilDestroy("reset_player", gameObject, delegate(bool b) { BoostPlayer(); });
        }

        private static void Apply()
        {
            foreach (Snowboarder snowboarder in FindObjectsOfType<Snowboarder>())
            {
                snowboarder.boosterSpeedBoost *= Multiplier;
                snowboarder.BoosterDuration *= Multiplier;
            }
        }

        private static void BoostPlayer()
        {
            Snowboarder player = Snowboarder.Player();

            player.boosterSpeedBoost *= Multiplier;
            player.BoosterDuration *= Multiplier;

            // Passing true also finds the rotor on an inactive child.
            SnowboarderRotor rotor = player.GetComponentInChildren<SnowboarderRotor>(true);

            rotor.isLandBoostEnabled = false;
        }
    }
}
