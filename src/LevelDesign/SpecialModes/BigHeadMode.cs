/*
 * Special mode that acts on each reset_player event rather than on creation. It raises the
 * player's camera anchor by one unit and gives full weight to animator layer 2 on every
 * snowboarder's stickman.
 */
using Gameplay;
using Gameplay.Player;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

namespace LevelDesign.SpecialModes
{
    public class BigHeadMode : MonoBehaviour
    {
        private GameCamera gameCamera;
        private Snowboarder player;

        private void Awake()
        {
            EventListenerCenter.Default.SubscribeUntilDestroy("reset_player", gameObject, delegate(bool b) { Apply(); });
        }

        private static void Apply()
        {
            CameraAnchor anchor = Snowboarder.Player().GetComponentInChildren<CameraAnchor>();
            // Adds to the current position, so each reset raises the anchor by another unit.
            anchor.transform.position += Vector3.up;

            Snowboarder[] all = FindObjectsOfType<Snowboarder>();
            foreach (Snowboarder snowboarder in all)
            {
                Stickman stickman = snowboarder.GetComponentInChildren<Stickman>();
                Animator animator = stickman.GetComponentInChildren<Animator>();

                animator.SetLayerWeight(2, 1);
            }
        }
    }
}
