/*
 * Steers an AI snowboarder each physics step by sphere-casting along two rays angled fovAngle left
 * and right of its forward direction. Hits on attractionMask layers draw it toward that side and
 * hits on avoidanceMask layers push it away, weighted by closeness. A tie-breaker favours one
 * side, picked at random in Awake. The summed score, scaled by avoidanceForce and smoothed, goes
 * to Snowboarder.MoveX.
 */
using System;
using System.Collections.Generic;
using AlreNor.Tools.Class;
using UnityEngine;
using UnityEngine.Serialization;

namespace Gameplay.Player {
  public class IAController : MonoBehaviour {

    [Header("configuration")]

    [SerializeField]
    float distance;

    [SerializeField]
    float fovAngle;

    [SerializeField]
    float upAngle;

    [SerializeField]
    float inputSmoothing;

    [FormerlySerializedAs("avoidance")]
    [SerializeField]
    float avoidanceForce;

    [SerializeField]
    float sphereSize;

    [SerializeField]
    LayerMask avoidanceMask;

    [SerializeField]
    LayerMask attractionMask;

    float inputChangeVelocity;

    readonly List<Vector3> hits = new List<Vector3>();

    Ray tmpRay = default;
    RaycastHit hitInfo;

    [Header("debug values")]

    [SerializeField, Range(-1, 1)]
    float iaInput;

    [SerializeField]
    float left;
    [SerializeField]
    float right;
    [SerializeField]
    float total;

    bool isRightHanded;

    /// <summary>
    /// Looked up with GetComponentInChildren on every access.
    /// </summary>
    Snowboarder Snowboarder => this.GetComponentInChildren<Snowboarder>();

    void Awake() {
      isRightHanded = RandomUtils.RandomBool(.5f);
    }

    void FixedUpdate() {
      // Cleared each step so the gizmos show only this step's hits.
      hits.Clear();
      var direction = CheckAhead();
      var targetInput = direction * avoidanceForce;
      // Passes fixedDeltaTime and no speed cap, so smoothing follows the physics step.
      iaInput = Mathf.SmoothDamp(iaInput, targetInput, ref inputChangeVelocity, inputSmoothing, float.PositiveInfinity, Time.fixedDeltaTime);
      Snowboarder.MoveX(iaInput);
    }

    float CheckAhead(){
      left = 0f;
      right = 0f;

      // A pickup pulls toward its side and counts twice as much as an obstacle pushes away, so a
      // rider will accept some risk to reach one.
      left -= TestAttraction(true) * 2;
      left += TestAvoidance(true);

      // Right-side scores take the opposite signs, making the total negative for one side and
      // positive for the other.
      right += TestAttraction(false) * 2;
      right -= TestAvoidance(false);

      total = right + left + ComputeDecisionForce();

      return total;
    }

    float TestAttraction(bool isLeft){
      return TestStache(position: GetLateralFocusPosition(isLeft), mask: attractionMask);
    }

    float ComputeDecisionForce() {
      var absRight = Mathf.Abs(right);
      var absLeft = Mathf.Abs(left);
      var absTotal = absLeft + absRight;
      var deltaTotal = Mathf.Abs(absLeft - absRight);
      // Adds the preferred side's score only when the combined size is at least 1 and the sides
      // differ by at most 0.25. With left 0.6 and right -0.5, the size is 1.1 and the gap 0.1, so
      // a right-handed rider adds -0.5 and the total becomes -0.4.
      var hasSomethingToDo = absTotal >= 1f;
      var chooseDirection = deltaTotal <= .25f;
      var force = 0f;
      if (hasSomethingToDo) {
        if (chooseDirection) {
          force = isRightHanded ? right : left;
        }
      }
      return force;
    }

    float TestAvoidance(bool isLeft){
      return TestStache(position: GetLateralFocusPosition(isLeft), mask: avoidanceMask);
    }

    float TestStache(Vector3 position, LayerMask mask){
      var top = transform.position;
      tmpRay.origin = top;
      tmpRay.direction = (position - top).normalized;

      if (!Physics.SphereCast(ray: tmpRay, radius: sphereSize, hitInfo: out hitInfo, maxDistance: distance, layerMask: mask, queryTriggerInteraction: QueryTriggerInteraction.Ignore))
        return 0f;
      var hit = hitInfo.point;
      // Drops hits whose point lies on the other side of the rider's x from the ray's sideways
      // direction; Mathf.Sign returns 1 for zero.
      bool hitIsFacingPlayer = Mathf.Sign(hit.x - top.x) != Mathf.Sign(tmpRay.direction.x);
      if (hitIsFacingPlayer)
        return 0f;
      hits.Add(hitInfo.point);
      // Closer hits score higher: with distance 20, a hit at 5 scores 0.75 and one at the limit
      // scores 0.
      return 1f - hitInfo.distance / distance;
    }

    Vector3 GetLateralFocusPosition(bool isLeft){
      // upAngle tilts the ray and fovAngle turns it, negated for the left side; the point sits
      // distance units out.
      var rotation = Quaternion.Euler(upAngle, isLeft?-fovAngle:fovAngle, 0f);
      return transform.position + (rotation * Snowboarder.Forward) * distance;
    }

    void OnDrawGizmosSelected(){

      Gizmos.color = new Color(0, 0, 1, .5f);
      DrawStache(GetLateralFocusPosition(true));
      DrawStache(GetLateralFocusPosition(false));
      Gizmos.color = new Color(1, 0, 0, .5f);
      hits.ForEach(h=>Gizmos.DrawSphere(h, 1));
    }

    void DrawStache(Vector3 position){
      Gizmos.DrawLine(transform.position, position);
      Gizmos.DrawSphere(position, sphereSize);
    }
  }
}
