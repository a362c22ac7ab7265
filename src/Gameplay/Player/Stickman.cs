/*
 * Animates the rider model and its effects from calls made by Snowboarder and SnowboarderRotor.
 * Lean blends and the inAir flag go straight into the Animator, with the blends smoothed between
 * calls. OnJump and OnLand act once per change of airborne state: they handle the trick grab
 * effects and start a fading landing reaction on animation layer 1. Update marks a jump as a trick
 * once the Animator has settled in its Air state. WaitMode, Race, OnDeath and Die set the idle,
 * riding and dead states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AlreNor.Tools.Extensions;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Gameplay.Player
{
    public class Stickman : MonoBehaviour
    {
        [Header("lean")]
        [SerializeField] private float xSmoothTime;
        [SerializeField] private float xMaxSpeed;
        [SerializeField] private float zSmoothTime;
        [SerializeField] private float zMaxSpeed;

        [Header("impact")]
        [SerializeField] private float maxCollisionForce;
        [SerializeField] private float minCollisionForce;
        [SerializeField] private List<ParticleSystem> trailParticles;
        [SerializeField] private List<AnimationClip> trickPoses;
        [SerializeField] private ParticleSystem trickGrabbingFx;
        [SerializeField] private ParticleSystem trickGrabbedFx;
        [SerializeField] private ParticleSystem trickLandingFx;

        private float xVelocity;
        private float xLastCall;
        private float zVelocity;
        private float zLastCall;
        private bool isDead = false;
        private bool trickyJump = false;
        public Action OnTrickyJumpLanded;
        private Shuffler<AnimationClip> trickPoseRandomizer;
        private Coroutine delayedInAirCoroutine;
        private bool isInWaitMode;
        TrailRenderer[] trailRenderers;
        private bool istrickGrabbingFxNotNull;
        private bool istrickGrabbedFxNotNull;

        private void Start()
        {
            // Null checks are cached here for TrickyJump, which runs from Update.
            istrickGrabbedFxNotNull = trickGrabbedFx != null;
            istrickGrabbingFxNotNull = trickGrabbingFx != null;
        }
        private void Awake()
        {
            // Includes inactive trail renderers, so SetTrails can turn them on later.
            trailRenderers = GetComponentsInChildren<TrailRenderer>(true);
        }

        private Animator Animator => GetComponentInChildren<Animator>();

        /// <summary>
        /// The setter smooths from the Animator's current x toward the new value, using the time
        /// since the previous set as delta, so the result does not depend on how often it is
        /// called. The stored blend is clamped to -1..1.
        /// </summary>
        public float XBlend
        {
            private get => Animator.GetFloat("x");
            set
            {
                var delta = Time.time - xLastCall;
                var damping = Mathf.SmoothDamp(XBlend, value, ref xVelocity, xSmoothTime, xMaxSpeed, delta);
                Animator.SetFloat("x", Mathf.Clamp(damping, -1f, 1f));
                xLastCall = Time.time;
            }
        }

        /// <summary>
        /// Same smoothing as XBlend, with its own timestamp, velocity and z parameter.
        /// </summary>
        public float ZBlend
        {
            private get => Animator.GetFloat("z");
            set
            {
                var delta = Time.time - zLastCall;
                var damping = Mathf.SmoothDamp(ZBlend, value, ref zVelocity, zSmoothTime, zMaxSpeed, delta);
                Animator.SetFloat("z", Mathf.Clamp(damping, -1f, 1f));
                zLastCall = Time.time;
            }
        }


        public bool InAir
        {
            get => Animator.GetBool("inAir");
            set => Animator.SetBool("inAir", value);
        }

        /// <summary>
        /// A jump counts as a trick only after the Animator finishes the Ride -&gt; Air transition
        /// and sits in Air. Outside wait mode and death, snow emits while grounded and trails show
        /// while airborne.
        /// </summary>
        private void Update()
        {
            var transitionInfo = Animator.GetAnimatorTransitionInfo(0);

            var transitionFromRideToAir = transitionInfo.IsName("Ride -> Air");
            var isCurrentlyInAir = Animator.GetCurrentAnimatorStateInfo(0).IsName("Air");


            if (!transitionFromRideToAir && isCurrentlyInAir)
            {
                TrickyJump();
            }

            if (!isInWaitMode && !isDead)
            {
                SetSnowEmission(!InAir);
                SetTrails(InAir);
            }
        }

        private void TrickyJump()
        {
            // Runs once per jump, because trickyJump stays set until OnJump or OnLand clears it.
            if (trickyJump || !InAir) return;
            trickyJump = true;
            if (istrickGrabbingFxNotNull)
                trickGrabbingFx.gameObject.SetActive(false);

            if (istrickGrabbedFxNotNull)
                trickGrabbedFx.gameObject.SetActive(true);
        }

        public void WaitMode()
        {
            SetSnowEmission(false);
            // Starts the wait loop at a random point, so several waiting riders are out of step.
            Animator.Play("Wait", 0, UnityEngine.Random.Range(0f, 1f));
            isInWaitMode = true;
        }

        public void Race()
        {
            Animator.Play("Start", 0, 0f);
            isInWaitMode = false;
        }

        public void OnJump()
        {
            // Acts only on the change from ground to air. It resets the trick flag, cuts any
            // landing reaction on layer 1 and shows the grabbing effect.
            if (InAir || isDead) return;
            InAir = true;
            trickyJump = false;
            Animator.SetLayerWeight(1, 0f);
            if (trickGrabbingFx != null)
                trickGrabbingFx.gameObject.SetActive(true);
            if (trickGrabbedFx != null)
                trickGrabbedFx.gameObject.SetActive(false);
        }

        public void OnLand(float collisionForce)
        {
            // Acts only on the change from air to ground, so Snowboarder's per-frame calls do
            // nothing once landed. A trick landing notifies OnTrickyJumpLanded and spawns a copy
            // of the landing effect under that effect's grandparent.
            if (!InAir || isDead) return;
            if (trickyJump)
            {
                OnTrickyJumpLanded?.Invoke();
            }

            InAir = false;

            if (trickGrabbingFx != null)
                trickGrabbingFx.gameObject.SetActive(false);
            if (trickGrabbedFx != null)
                trickGrabbedFx.gameObject.SetActive(false);

            if (trickLandingFx != null && trickyJump)
            { 
                Instantiate(trickLandingFx, trickLandingFx.transform.parent.parent).gameObject.SetActive(true);
            }

            trickyJump = false;

            TriggerLandingAnimation(collisionForce);
        }

        private void SetSnowEmission(bool isActive)
        {
            foreach (var trailParticle in trailParticles)
            {
                trailParticle.enableEmission = isActive;
            }
        }

        private void SetTrails(bool active)
        {
            foreach (var trailRenderer in trailRenderers)
            {
                trailRenderer.gameObject.SetActive(active);
                trailRenderer.enabled = active;
            }
        }

        private void TriggerLandingAnimation(float collisionForce)
        {
            // Impacts below minCollisionForce play no reaction. A stronger impact restarts the
            // fade, stopping any coroutine running on this component.
            if (collisionForce < minCollisionForce) return;
            StopAllCoroutines();
            StartCoroutine(Land(collisionForce));
        }

        private IEnumerator Land(float collisionForce)
        {
            // Layer 1 starts at a weight derived from the collision force and clamped to 0..1. It
            // then drops by one unit per second each frame, so a full weight fades out in one
            // second.
            var weight = Mathf.Clamp01((collisionForce - minCollisionForce) / (maxCollisionForce - minCollisionForce) +
                                       minCollisionForce);
            Animator.SetLayerWeight(1, weight);

            while (weight > 0f)
            {
                weight -= 1 * Time.deltaTime;
                Animator.SetLayerWeight(1, weight);
                yield return null;
            }

            Animator.SetLayerWeight(1, 0f);
        }

        public void OnDeath()
        {
            // Disabling the Animator freezes the pose for the ragdoll; snow emission is turned off
            // and trails are left on.
            Animator.enabled = false;
            InAir = false;
            isDead = true;
            SetSnowEmission(false);
            SetTrails(true);
        }

        public void OnUpgrade()
        {
            Animator.Play("Upgrade", 0, 0f);
        }

        public void Die()
        {
            // Hides all trick effects, including the landing effect template.
            if (trickGrabbingFx != null)
                trickGrabbingFx.gameObject.SetActive(false);
            if (trickGrabbedFx != null)
                trickGrabbedFx.gameObject.SetActive(false);
            if (trickLandingFx != null)
                trickLandingFx.gameObject.SetActive(false);
        }

        public void OnFellOnHead()
        {
            Animator.Play("Fall");
        }
    }
}
