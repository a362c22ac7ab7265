/*
 * Before the race, sways this object around its starting position with device tilt and keeps it
 * aimed at the player. On "gamestart" it disables itself, goes back to the start position and
 * turns the gyroscope off. Without a gyroscope, the two inspector sliders set the offset directly.
 */
using Gameplay.Player;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay
{
    public class CameraOrientationOffseter : MonoBehaviour
    {
        [SerializeField] private Vector2 currentOffset;
        [SerializeField] private float maxOffset;
        private Vector3 startPosition;
        [SerializeField, Range(-1, 1)] private float xFakeGyroValue;
        [SerializeField, Range(-1, 1)] private float yFakeGyroValue;

        void Awake()
        {
            Input.gyro.enabled = true;
            // Captured once; each frame's position and the final reset are measured from it.
            startPosition = transform.position;
            var player = Snowboarder.Player();
            var target = player.GetComponentInChildren<CameraTarget>();
            
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", this.gameObject,
                (b) =>
                {
                    this.enabled = false;
                    transform.position = startPosition;
                    Input.gyro.enabled = false;
                });
        }

        void Update()
        {
            if (SystemInfo.supportsGyroscope)
            {
                // Each frame adds rate/90 with no time factor, so a y rate of 9 adds 0.1 per
                // frame, and the clamp keeps the sum within ±1.
                currentOffset.x += Input.gyro.rotationRateUnbiased.y / 90;
                currentOffset.x = Mathf.Clamp(currentOffset.x, -1, 1);
                currentOffset.y += Input.gyro.rotationRateUnbiased.x / 90;
                currentOffset.y = Mathf.Clamp(currentOffset.y, -1, 1);
            }
            else
            {
                // The sliders are negated, so a positive slider value moves the object toward
                // negative x or y.
                currentOffset.x = -xFakeGyroValue;
                currentOffset.y = -yFakeGyroValue;
            }

            // Only the applied offset is scaled, so the stored one keeps accumulating unscaled.
            transform.position = startPosition + (Vector3)(currentOffset * maxOffset);
            transform.LookAt(Snowboarder.Player().transform);
        }
    }
}
