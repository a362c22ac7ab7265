/*
 * Moves and spins a crown model so it trails the CrownSlot under whatever RankIndicator.GetFirst
 * returns. Start shows one of two meshes based on LevelBuilder.IsSpecialLevel. LateUpdate then
 * re-picks the slot, moves the crown toward it and spins the shown mesh, in that order each frame.
 * Movement is eased with SmoothDamp but jumps straight onto the slot within snapDistance.
 */
using UnityEngine;
namespace Gameplay.Player {
  public class Crown : MonoBehaviour {
    [SerializeField]
    float snapDistance;
    [SerializeField]
    float smoothTime;
    [SerializeField]
    float rotationSpeed = 90f;
    [SerializeField]
    float heightOffset = 1f;
    [SerializeField]
    bool isFollowingHeadRotation;
    [SerializeField]
    GameObject defaultMesh;
    [SerializeField]
    GameObject specialRaceMesh;
    CrownSlot target;
    Vector3 velocity;
    Vector3 rotationVelocity;
    float currentRotation;
    GameObject currentMesh;
    bool isSpecialLevel;
    /// <summary>
    /// Checks target first, so TargetDistance, which dereferences target, is not read here while it
    /// is null.
    /// </summary>
    bool ShouldSnap => target != null && TargetDistance <= snapDistance;
    float TargetDistance => Vector3.Distance(this.target.transform.position + new Vector3(0, heightOffset, 0), this.transform.position);
    private void Start() {
      isSpecialLevel = LevelDesign.LevelBuilder.IsSpecialLevel;
      defaultMesh.SetActive(!isSpecialLevel);
      specialRaceMesh.SetActive(isSpecialLevel);
      currentMesh = isSpecialLevel ? specialRaceMesh : defaultMesh;
    }
    void LateUpdate() {
      this.UpdateTarget();
      if (this.target != null) UpdatePosition();
      Rotate();
    }
    void UpdateTarget() {
      var player = UI.InGame.RankIndicator.GetFirst();

      if (player == null) {
        // The previous target is kept, so the crown goes on following the last slot.
        return;
      }

      // Includes inactive children; if the player has no slot, target becomes null and the crown
      // stops moving but still spins.
      target = player.GetComponentInChildren<CrownSlot>(true);
    }
    void Rotate() {
      if (isSpecialLevel) {
        currentMesh.transform.Rotate(0, rotationSpeed * Time.deltaTime, 0, Space.World);
      } else {
        currentMesh.transform.Rotate(0, 0, rotationSpeed * Time.deltaTime, Space.World);
      }
    }
    void UpdatePosition() {
      this.transform.position = ComputePosition();
      if (isFollowingHeadRotation) this.transform.rotation = ComputeRotation();
    }
    Quaternion ComputeRotation() {
      if (ShouldSnap) return target.transform.rotation;
      return Quaternion.Euler(Vector3.SmoothDamp(this.transform.rotation.eulerAngles, target.transform.rotation.eulerAngles, ref rotationVelocity, smoothTime));
    }
    Vector3 ComputePosition() {
      // Damping runs in slot space: heightOffset is removed before and re-added after. The time is
      // divided by the distance clamped to 0.5..1, so a smoothTime of 0.2 becomes 0.4 at 0.3 units
      // and stays 0.2 at 3 units.
      Vector3 current = this.ShouldSnap
        ? this.target.transform.position
        : Vector3.SmoothDamp(transform.position - new Vector3(0, heightOffset, 0), this.target.transform.position, ref velocity, smoothTime / Mathf.Clamp(TargetDistance, 0.5f, 1));
      return current + new Vector3(0, heightOffset, 0);
    }
  }
}
