/*
 * Special mode that makes the player four times larger and lets it smash through obstacles. Awake
 * and every reset_player event scale the player and turn off collisions between the Player and
 * Obstacle layers, and OnDestroy turns them back on. Start takes a snapshot of the tagged
 * obstacles, and Update destroys any within MinDistance of the player, spawning an impact effect.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay.Player;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;
using UnityEngine.UI;

namespace LevelDesign.SpecialModes
{
    public class GiantMode : MonoBehaviour
    {
        private List<GameObject> obstacles;
        private const double MinDistance = 5;
        
        private void Awake()
        {
            EventListenerCenter.Default.SubscribeUntilDestroy("reset_player", gameObject, delegate(bool b) { Apply(); });
            Apply();
        }

        private static void Apply()
        {
            Snowboarder player = Snowboarder.Player();
            player.transform.localScale = Vector3.one * 4;
            // Multiplies the current value, so each call scales it by 4 again.
            player.minDistanceFromGround *= 4;
            
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Obstacle"));
        }

        private void OnDestroy()
        {
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Obstacle"), false);
        }

        private void Start()
        {
            // Runs after LevelBuilder's Awake has placed the patterns, so their obstacles are
            // found; obstacles created later are not tracked.
            obstacles = GameObject.FindGameObjectsWithTag("Obstacle").ToList();
        }

        private void Update()
        {
            // Iterates backwards so RemoveAt does not skip the next entry. Destroy takes effect at
            // the end of the frame, so the obstacle's position can still be read for the effect.
            for (int i = obstacles.Count - 1; i >= 0; i--)
            {
                if (Vector3.Distance(obstacles[i].transform.position, Snowboarder.Player().transform.position) > MinDistance)
                {
                    continue;
                }

                Destroy(obstacles[i]);
                ParticleSystem fx = Instantiate(Snowboarder.Player().impactFxPrefab, obstacles[i].transform.position, Quaternion.identity);
                fx.transform.localScale = Vector3.one * 2;
                obstacles.RemoveAt(i);
            }
        }
    }
}
