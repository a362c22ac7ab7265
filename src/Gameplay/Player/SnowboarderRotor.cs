/*
 * Counts flips during looping jumps and rewards them on landing. Each LateUpdate checks whether
 * the Snowboarder is airborne after touching a layer in layersForRotation. While it is, holding
 * the left mouse button spins the rotor transform and accumulates the angle, and releasing eases
 * it back. Snowboarder.OnLand calls Land, which turns the angle into whole flips, fires a booster,
 * the FLIP BOOST UI and a flip event for a clean landing, then clears the count.
 */
using AlreNor.Services.DevTools.EventListener;
using UI.InGame;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Gameplay.Player
{
    [RequireComponent(typeof(Snowboarder))]
    public class SnowboarderRotor : MonoBehaviour
    {
        [SerializeField] public float rotationSpeed;
        [SerializeField] private float smoothTime;
        [SerializeField] private LayerMask layersForRotation;
        [SerializeField] private Transform rotor;
        /// <summary>
        /// Degrees spun in the current looping jump; cleared when a looping jump starts and on
        /// every landing.
        /// </summary>
        private float totalRotation;
        private float velocity;
        private bool isLooping;
        private bool isStartingLooping;
        public bool isLandBoostEnabled = true;

        private Snowboarder Snowboarder => GetComponent<Snowboarder>();
        private Animator flipBoostFx;
        
        private Animator BoostFx
        {
            get
            {
                if (flipBoostFx != null) return flipBoostFx;
                var inGameGui = FindObjectOfType<InGameGui>();
                if (inGameGui != null) flipBoostFx = inGameGui.flipBoostFx;
                return flipBoostFx;
            }
        }

        private void Start()
        {
            Snowboarder.OnLand+=Land;
        }

        private void Land(bool isSuccessfulLanding)
        {
            // Rounds to the nearest whole turn and drops the spin direction: 700 degrees is 1.94
            // turns and gives 2, while 150 degrees gives 0 and earns nothing.
            var roundedRotation = Mathf.Abs(Mathf.RoundToInt(totalRotation / 360f));
            if (roundedRotation >= 1)
            {
                if (isSuccessfulLanding)
                {
                    if (isLandBoostEnabled) Snowboarder.TriggerBooster();

                    if (BoostFx != null)
                    {
                        BoostFx.gameObject.SetActive(true);
                        BoostFx.GetComponentInChildren<Text>().text = $"FLIP BOOST x{roundedRotation}";
                        BoostFx.Play("OnBoost", 0, 0f);
                    }

                    EventListenerCenter.Default.Trigger("flip", roundedRotation);
                }
            }

            totalRotation = 0f;
            velocity = 0f;
        }

        private void LateUpdate()
        {
            UpdateState();

            if (isStartingLooping)
            {
                velocity = 0f;
                totalRotation = 0f;
            }

            if (isLooping)
            {
                
                HandlePlayerRotation();
            }
            else
            {
                rotor.transform.localRotation = Quaternion.identity;
            }
        }

        private void UpdateState()
        {
            var isLooping = IsInLoopingJump();

            // True only on the frame the looping state switches on, so LateUpdate clears the
            // previous angle once per jump.
            isStartingLooping = this.isLooping ? false : isLooping;
            this.isLooping = isLooping;
        }

        private void HandlePlayerRotation()
        {
            Snowboarder.Stickman.InAir = Input.GetMouseButton(0);

            if (Input.GetMouseButton(0))
            {
                var deltaRotation = rotationSpeed * Time.deltaTime;
                rotor.transform.Rotate(Vector3.right, deltaRotation, Space.Self);
                totalRotation += deltaRotation;
                velocity = 0f;
            }
            else
            {
                // SmoothDampAngle eases toward the angle nearest 0 modulo 360, so 700 degrees
                // settles toward 720 and completed turns stay counted. The absolute angle is then
                // reapplied to the rotor.
                totalRotation = Mathf.SmoothDampAngle(totalRotation, 0f, ref velocity, smoothTime);
                rotor.localRotation = Quaternion.Euler(totalRotation, 0f, 0f);
            }
        }

        private bool IsInLoopingJump()
        {
            var isInAir = Snowboarder.IsInAir;
            // True when the last collision layer's bit is already in the mask. For example, layer
            // 8 is bit 256, and OR-ing it into a mask that has it changes nothing.
            var hasCollidedWithLoopingLayer =
                layersForRotation == (layersForRotation | (1 << Snowboarder.LastCollisionLayer));
            return isInAir && hasCollidedWithLoopingLayer;
        }
    }
}
