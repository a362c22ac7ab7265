/*
 * Follows the player once the race starts. On "gamestart" it looks up the player's CameraTarget
 * and CameraAnchor. From then on, LateUpdate smooths its position toward the anchor, its rotation
 * toward facing the target, and its field of view toward a wider value while the player is
 * airborne. Running in LateUpdate lets it read positions after the frame's Update calls have moved
 * them. GameOverTrigger turns off RotationSmoothingEnabled through its public field.
 */
using System;
using Gameplay.Player;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

namespace Gameplay
{
    public class GameCamera : MonoBehaviour
    {
        /// <summary>
        /// Smooth times for SmoothDamp; larger values make the camera lag more.
        /// </summary>
        [SerializeField] public float positionSmoothing;
        [SerializeField] public float RotationSmoothing;
        [SerializeField, Range(0, 1)] private float cameraTilt;

        [SerializeField] private float minFov = 75f;
        [SerializeField] public float maxFov = 120f;
        [SerializeField] private float fovSmooth = 1f;

        public CameraTarget cameraTarget;
        public CameraAnchor cameraAnchor;

        private Vector3 positionVelocity;
        private float xAngleVelocity;
        private float fovVelocity;
        private float yAngleVelocity;
        
        public Vector2 CameraScreenSpaceMotion;
        private bool isMoving = true;

        public bool RotationSmoothingEnabled =  true;
        
        public Camera Camera => GetComponent<Camera>();
        void Awake()
        {
            // Caps the frame rate for the whole application, not only this camera.
            Application.targetFrameRate = 60;
            EventListenerCenter.Default
                .SubscribeUntilDestroy<bool>("gamestart", this.gameObject, RaceStarted);
        }

        void RaceStarted(bool obj)
        {
            cameraTarget = Snowboarder.Player().GetComponentInChildren<CameraTarget>();
            cameraAnchor = Snowboarder.Player().GetComponentInChildren<CameraAnchor>();
        }

        void LateUpdate()
        {
            // Until both references are set, by gamestart or in the inspector, the camera stays
            // where it is.
            if (cameraTarget == null || cameraAnchor == null)
            {
                return;
            }

            UpdatePosition();
            UpdateRotation();
            UpdateFov();
        }

        void UpdateFov()
        {
            var player = Snowboarder.Player();
            if (player == null)
            {
                return;
            }

            var isInAir = player.IsInAir;
            var targetFov = isInAir ? maxFov : minFov;
            // On the ground the smooth time is halved, so the view narrows back faster than it
            // widens.
            var currentFovSmooth = isInAir ? fovSmooth : fovSmooth / 2;
            Camera.fieldOfView = Mathf.SmoothDamp(Camera.fieldOfView, targetFov, ref fovVelocity,
                currentFovSmooth);
        }

        void UpdateRotation()
        {
            var position = cameraTarget.transform.position;
            var rotation = Quaternion.LookRotation(position - transform.position);
            var euler = rotation.eulerAngles;
            if (RotationSmoothingEnabled)
            {
                var smoothedAngle = transform.rotation.eulerAngles;
                smoothedAngle.x = Mathf.SmoothDampAngle(smoothedAngle.x, euler.x, ref xAngleVelocity, RotationSmoothing);
                smoothedAngle.y = Mathf.SmoothDampAngle(smoothedAngle.y, euler.y, ref yAngleVelocity, RotationSmoothing);
                // Roll comes from yaw speed: turning at 40 degrees per second with cameraTilt 0.25
                // gives a roll of -10 degrees.
                smoothedAngle.z = yAngleVelocity * -cameraTilt;

                Camera.transform.rotation = Quaternion.Euler(smoothedAngle);
            }
            else
            {
                // Snaps straight to the look direction; the smoothing velocities keep their last
                // values.
                Camera.transform.rotation = Quaternion.Euler(euler);
            }
        }

        void UpdatePosition()
        {
            if (!isMoving)
            {
                return;
            }

            var previousCameraPos = transform.position;

            transform.position = Vector3.SmoothDamp(transform.position, cameraAnchor.transform.position,
                ref positionVelocity, positionSmoothing);

            var currentCameraPosition = transform.position;

            // World-space movement this frame; converting to Vector2 drops z.
            CameraScreenSpaceMotion = currentCameraPosition - previousCameraPos;
        }
    }
}
