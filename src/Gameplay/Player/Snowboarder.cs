/*
 * Drives one racer, the player or a bot, on a Rigidbody. Awake holds it kinematic and idle until
 * Race turns on physics. From then on, Update clamps forward speed each frame, feeds the
 * Stickman's animation blends, probes the ground and turns the rider to face its velocity.
 * Boosters and head falls record times that GetBoosterBonusSpeed fades into a speed bonus or
 * penalty over their durations. Collisions and triggers raise events through EventListenerCenter,
 * such as victory, death_cause, contender_hit and finished, and Die swaps the rider for a ragdoll
 * and destroys the object three seconds later. Static helpers find the first non-bot rider and the
 * bots in the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FX;
using JetBrains.Annotations;
using LevelDesign;
using AlreNor.Services.DevTools.EventListener;
using UI.InGame;
using UnityEngine;

namespace Gameplay.Player
{
    [SelectionBase]
    public class Snowboarder : MonoBehaviour
    {
        /// <summary>
        /// Awake reads this to enable SnowBoardController for the player or IAController for a bot,
        /// and the collision and trigger handlers branch on it.
        /// </summary>
        [Header("config")] [SerializeField] public bool IsBot;
        [SerializeField] private float aerialSmoothing;
        [SerializeField] private int deathEjectionForce;
        
        [Header("speed")]
        [SerializeField] internal float ForwardMinimumSpeed;
        [SerializeField] public float ForwardMaximumSpeed;
        [SerializeField] internal float TurningForce = 25f;

        [Header("boost")]
        [SerializeField] public float boosterSpeedBoost;
        [SerializeField] private float malusSpeedBoost;
        [SerializeField] internal float BoosterDuration;
        [SerializeField] internal float malusDuration;
        [SerializeField] private float boosterFxDuration;

        [Header("internal")]
        [SerializeField] public float minDistanceFromGround;
        [SerializeField] private GameObject ragdollRoot;
        [SerializeField] private GameObject board;
        [SerializeField] private ParticleSystem frontSnow;
        [SerializeField] public ParticleSystem impactFxPrefab;
        [SerializeField] private GameObject fxTrailBoost;

        [Header("debug")]
        [UsedImplicitly] [SerializeField] private float velocity;
        [UsedImplicitly] [SerializeField] [Range(-1f, 1f)] private float xVelocityNormalized;
        public bool IsRacing;

        public bool IsInAir { get; private set; }
        /// <summary>
        /// Time of the last TriggerBooster. It starts at negative infinity, so the booster bonus is
        /// zero until one fires.
        /// </summary>
        private float lastBoosterTriggerTime;
        /// <summary>
        /// Time of the last head fall. Awake backdates it by malusDuration, so the penalty has
        /// already faded to zero at start.
        /// </summary>
        private float lastMalusTriggerTime;
        public bool IsDead { get; private set; }
        private Vector3 previousVelocity = Vector3.zero;
        private float aerialVelocity;
        public int LastCollisionLayer { get; private set; }
        public bool IsInvincible = false;
        private SkinnedMeshRenderer skinnedMeshRenderer;

        internal Rigidbody Body => GetComponent<Rigidbody>();
        internal Stickman Stickman => GetComponentInChildren<Stickman>();
        private Vector3 CurrentDirection => Body == null ? Vector3.zero : Body.velocity.normalized;
        public Vector3 Forward => Stickman.transform.forward;

        private Animator failFx;
        /// <summary>
        /// Looks up the InGameGui fail animator on first use and caches it.
        /// </summary>
        private Animator FailFx => failFx == null ? failFx = FindObjectOfType<InGameGui>().failBoostFx : failFx;

        /// <summary>
        /// Lateral speed on the Rigidbody. The setter clamps it to plus or minus TurningForce and
        /// drops a NaN result, leaving the body's velocity untouched.
        /// </summary>
        internal float XVelocity
        {
            get => Body.velocity.x;
            private set
            {
                var velocity = Body.velocity;
                velocity.x = Mathf.Clamp(value, -TurningForce, TurningForce);
                if (!float.IsNaN(velocity.x))
                {
                    Body.velocity = velocity;
                }
            }
        }

        public float ZVelocity
        {
            get => Body.velocity.z;
            private set
            {
                var velocity = Body.velocity;
                velocity.z = value;
                Body.velocity = velocity;
            }
        }

        /// <summary>
        /// Holds the rider still until Race: the ragdoll is hidden, the board collider is off, the
        /// body is kinematic without gravity and the Stickman is in its wait pose. Also subscribes
        /// OnVictory to the victory event for this object's lifetime.
        /// </summary>
        private void Awake()
        {
            lastBoosterTriggerTime = Mathf.NegativeInfinity;
            lastMalusTriggerTime = Time.time - malusDuration;

            var controller = GetComponent<SnowBoardController>();
            if (controller != null) controller.enabled = !IsBot;
            // Unlike SnowBoardController, whose lookup is null-checked, an IAController must be
            // present on this object.
            GetComponent<IAController>().enabled = IsBot;


            ragdollRoot.SetActive(false);
            board.GetComponent<Collider>().enabled = false;
            Body.useGravity = false;
            Body.isKinematic = true;
            if (frontSnow != null) frontSnow.enableEmission = false;
            Stickman.WaitMode();
            skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();

            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", gameObject, OnVictory);

        }

        /// <summary>
        /// Hands the body to physics and starts the per-frame logic; Update does nothing until this
        /// sets IsRacing.
        /// </summary>
        [ContextMenu("StartRace")]
        public void Race()
        {
            Body.useGravity = true;
            Body.isKinematic = false;
            Stickman.Race();
            IsRacing = true;
            if (frontSnow != null) frontSnow.enableEmission = true;
        }

        /// <summary>
        /// Order matters: GoForward clamps the speed before UpdateSnowboarderPose reads it, and
        /// UpdateLandedState sets IsInAir before UpdateSnowboarderRotation decides whether to
        /// smooth pitch.
        /// </summary>
        private void Update()
        {
            if (!IsRacing) return;
            GoForward();
            UpdateSnowboarderPose();
            UpdateLandedState();
            UpdateSnowboarderRotation();
        }

        public void OnUpgrade() => Stickman.OnUpgrade();


        /// <summary>
        /// lateralForce is scaled by TurningForce and then clamped by the XVelocity setter. With
        /// TurningForce 25, an input of 0.5 gives 12.5, and anything beyond plus or minus 1
        /// saturates at plus or minus 25.
        /// </summary>
        public void MoveX(float lateralForce)
        {
            XVelocity = lateralForce * TurningForce;
        }

        private void UpdateLandedState()
        {
            // Casts down at most minDistanceFromGround on the Default layer, ignoring triggers; no
            // hit within that reach counts as airborne. Stickman.OnJump and OnLand ignore calls in
            // their current state, so calling one every frame only acts on the change.
            var hasRaycastHit = Physics.Raycast(transform.position, Vector3.down, out var hit, minDistanceFromGround,
                LayerMask.GetMask("Default"), QueryTriggerInteraction.Ignore);

            var isInAir = hasRaycastHit ? hit.distance > minDistanceFromGround : true;

            if (isInAir)
            {
                Stickman.OnJump();
            }
            else
            {
                Stickman.OnLand(0f);
            }

            IsInAir = isInAir;
        }

        /// <summary>
        /// Keeps forward speed within a band shifted by the booster bonus. With minimum 10, maximum
        /// 20 and a bonus of 5, the band is 15 to 25; a negative result after a head fall lowers
        /// both ends.
        /// </summary>
        private void GoForward()
        {
            ZVelocity = Mathf.Clamp(ZVelocity, ForwardMinimumSpeed + GetBoosterBonusSpeed(),
                ForwardMaximumSpeed + GetBoosterBonusSpeed());
            velocity = ZVelocity;
        }

        /// <summary>
        /// Each effect fades linearly from full strength at trigger time to zero after its
        /// duration. With boosterSpeedBoost 10 and BoosterDuration 2, half a second after a boost
        /// gives 10 × 0.75 = 7.5. An active malus is subtracted the same way, so the result can be
        /// negative.
        /// </summary>
        private float GetBoosterBonusSpeed()
        {
            var fadingTime = Time.time - lastBoosterTriggerTime;
            var fadingValue = 1f - Mathf.Clamp01(fadingTime / BoosterDuration);
            var boost = boosterSpeedBoost * fadingValue;

            fadingTime = Time.time - lastMalusTriggerTime;
            fadingValue = 1f - Mathf.Clamp01(fadingTime / malusDuration);
            var malus = malusSpeedBoost * fadingValue;

            return boost - malus;
        }

        /// <summary>
        /// Skipped on the first racing frame, while previousVelocity is still zero and there is no
        /// acceleration to measure. ZBlend gets forward speed plus bonus as a share of
        /// ForwardMaximumSpeed, and XBlend gets lateral acceleration per TurningForce, so hard
        /// turns lean the rider.
        /// </summary>
        private void UpdateSnowboarderPose()
        {
            //compute acceleration of current velocity
            if (previousVelocity != Vector3.zero)
            {
                var acceleration = (Body.velocity - previousVelocity) / Time.deltaTime;
                var bonus = GetBoosterBonusSpeed();
                // Bonus is normalised like the velocity; the setter clamps the blend to -1..1.
                Stickman.ZBlend = (ZVelocity + bonus) / ForwardMaximumSpeed;

                boosterFxDuration = 1.5f;
                // The boost trail stays on for 1.5 seconds after each TriggerBooster.
                var shouldBoostFxBeEnabled = Time.time - lastBoosterTriggerTime < boosterFxDuration;
                if(fxTrailBoost) fxTrailBoost.SetActive(shouldBoostFxBeEnabled);

                Stickman.XBlend = acceleration.x / TurningForce;
            }

            previousVelocity = Body.velocity;
        }

        /// <summary>
        /// Faces the Stickman along the body's velocity. On the ground the turn is immediate; in
        /// the air only pitch is eased with SmoothDampAngle over aerialSmoothing, so the rider tips
        /// gradually through jumps.
        /// </summary>
        private void UpdateSnowboarderRotation()
        {
            var targetRotation = Quaternion.LookRotation(Body.velocity);
            var targetEulerAngles = targetRotation.eulerAngles;

            var currentEulerAngles = Stickman.transform.rotation.eulerAngles;
            if (IsInAir)
            {
                targetEulerAngles.x = Mathf.SmoothDampAngle(currentEulerAngles.x, targetEulerAngles.x,
                    ref aerialVelocity, aerialSmoothing, Mathf.Infinity, Time.deltaTime);
            }

            Stickman.transform.rotation = Quaternion.Euler(targetEulerAngles);
        }

        /// <summary>
        /// Stops the per-frame logic on either outcome of the victory event, ignoring its flag, and
        /// shows the skinned mesh.
        /// </summary>
        private void OnVictory(bool isRaceFinished)
        {
            IsRacing = false;
            skinnedMeshRenderer.enabled = true;
        }

        /// <summary>
        /// Lazily caches the player. Unity's null comparison is true once the cached rider is
        /// destroyed, so the next call searches again.
        /// </summary>
        public static Snowboarder Player()
        {
            if (player == null) ResetPlayer();
            return player;
        }

        private static Snowboarder player;

        /// <summary>
        /// Takes the first non-bot Snowboarder that FindObjectsOfType returns, or null if there is
        /// none, then broadcasts reset_player.
        /// </summary>
        public static void ResetPlayer()
        {
            player = FindObjectsOfType<Snowboarder>().ToList().Find(s => s.IsBot == false);
            EventListenerCenter.Default.Trigger("reset_player", true);
        }

        /// <summary>
        /// Returns a new list of every bot Snowboarder currently in the scene.
        /// </summary>
        public static List<Snowboarder> FindContenders() =>
            FindObjectsOfType<Snowboarder>().ToList().FindAll(s => s.IsBot);

        /// <summary>
        /// Scene-view aid: a green line along the current movement direction and a cube at the
        /// ground probe's reach.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Vector3 position = transform.position;
            if (CurrentDirection != Vector3.zero) Gizmos.DrawLine(position, position + CurrentDirection * 10f);
            Gizmos.DrawCube(position + Vector3.down * minDistanceFromGround, Vector3.one * 0.5f);
        }

        private void OnCollisionEnter(Collision other)
        {
            // Every collision records the other object's layer, which SnowboarderRotor reads to
            // detect looping jumps, and spawns the impact effect at the first contact point.
            LastCollisionLayer = other.gameObject.layer;

            Instantiate(impactFxPrefab, other.contacts[0].point, Quaternion.identity);

            if (other.gameObject.CompareTag("Booster"))
            {
                TriggerBooster();
            }

            // Obstacles kill unless IsInvincible is set. For the player, the loss is announced as
            // victory false, and death_cause names the parent Pattern, or unknown_pattern, plus
            // the object hit.
            if (other.gameObject.CompareTag("Obstacle"))
            {
                if (!IsInvincible)
                {
                    Die();
                    if (!IsBot)
                    {
                        EventListenerCenter.Default.Trigger("victory", false);
                        var sourcePattern = other.gameObject.GetComponentInParent<Pattern>();
                        var causeLabel = sourcePattern == null ? "unknown_pattern" : sourcePattern.name;
                        EventListenerCenter.Default.Trigger("death_cause",
                            $"killed by:{causeLabel}:{other.gameObject.name}");
                    }
                }
            }

            // A bot dies only when the non-bot rider hits it while it is alive and racing, and
            // that also freezes time through TimeStopper. A bot that just died on an obstacle
            // already has IsDead set and stops here.
            if (IsBot)
            {
                if (IsDead || !IsRacing) return;
                var otherSnowboarder = other.gameObject.GetComponent<Snowboarder>();
                if (otherSnowboarder == null || otherSnowboarder.IsBot) return;

                EventListenerCenter.Default.Trigger("contender_hit", true);
                Die();
                var timeStopper = FindObjectOfType<TimeStopper>();
                timeStopper.Freeze();
            }
            else
            {
                // For the player, each collision counts as a landing. OnLand subscribers get false
                // within one second of a head fall, and the Stickman receives the impact speed for
                // its landing animation.
                OnLand?.Invoke(Time.time - lastHeadCollisionTime > 1f);
                Stickman.OnLand(other.relativeVelocity.magnitude);
            }
        }

        [ContextMenu("Die")]
        internal void Die()
        {
            if (IsDead || !IsRacing) return;

            enabled = false;
            Stickman.OnDeath();

            GetComponent<Collider>().enabled = false;
            Body.constraints = RigidbodyConstraints.FreezeAll;

            // Detach camera
            var cameraTarget = GetComponentInChildren<CameraTarget>();
            var cameraTransform = cameraTarget.transform;
            cameraTransform.SetParent(ragdollRoot.transform.GetChild(0));
            cameraTransform.localPosition = Vector3.zero;

            // Enable Ragdoll
            ragdollRoot.SetActive(true);
            board.GetComponent<Collider>().enabled = true;


            var boardBody = board.GetComponent<Rigidbody>();
            boardBody.interpolation = RigidbodyInterpolation.Interpolate;
            boardBody.isKinematic = false;
            var force = Vector3.up * deathEjectionForce + Vector3.forward * deathEjectionForce;
            boardBody.AddForce(force, ForceMode.VelocityChange);
            boardBody.AddTorque(UnityEngine.Random.onUnitSphere * deathEjectionForce);

            ragdollRoot.GetComponentsInChildren<Rigidbody>().ToList().ForEach((Rigidbody r) =>
            {
                r.AddForce(force / 2f + UnityEngine.Random.insideUnitSphere * deathEjectionForce / 2f,
                    ForceMode.VelocityChange);
            });

            IsDead = true;
            Stickman.Die();

            // The object is removed after three seconds, and OnDestroy then raises
            // snowboarder_death.
            Destroy(gameObject, 3f);
            GetComponent<Collider>().enabled = false;
        }

        private void OnDestroy()
        {
            EventListenerCenter.Default.Trigger("snowboarder_death", this);
        }

        // ReSharper disable once IdentifierTypo
        public Action<bool> OnLand;
        /// <summary>
        /// Set by OnFellOnHead. For one second afterwards, trigger handling is blocked and landings
        /// count as unsuccessful.
        /// </summary>
        private float lastHeadCollisionTime;
        private void OnTriggerEnter(Collider other)
        {

            // After an abrupt fall, do not count as win the possible FinishLine we fall on
            if (Time.time - lastHeadCollisionTime < 1f) return;

            if (other.CompareTag("Booster"))
            {
                TriggerBooster();
            }

            // Reaching the finish wins the race for a living player; a bot instead reports itself
            // through finished.
            if (other.CompareTag("Finish"))
            {
                if (!IsBot)
                {
                    if (!IsDead)
                        EventListenerCenter.Default.Trigger("victory", true);
                }
                else
                {
                    EventListenerCenter.Default.Trigger("finished", this);
                }
            }
        }

        /// <summary>
        /// Adds an instant speed change along the rider's forward axis and restarts the fading
        /// bonus that raises GoForward's band for BoosterDuration.
        /// </summary>
        internal void TriggerBooster()
        {
            Body.AddForce(transform.forward * boosterSpeedBoost, ForceMode.VelocityChange);
            lastBoosterTriggerTime = Time.time;
            if (fxTrailBoost != null)
                fxTrailBoost.GetComponentInChildren<ParticleSystem>().Play();
        }

        /// <summary>
        /// Plays the fail UI and the fall animation, pushes the rider back by malusSpeedBoost and
        /// starts the malus fade, which lowers the speed band for malusDuration.
        /// </summary>
        public void OnFellOnHead()
        {
            FailFx.gameObject.SetActive(true);
            FailFx.Play("FailFlip");
            Stickman.OnFellOnHead();
            lastHeadCollisionTime = Time.time;
            Body.AddForce(transform.forward * -malusSpeedBoost, ForceMode.VelocityChange);
            lastMalusTriggerTime = Time.time;
        }
    }
}
