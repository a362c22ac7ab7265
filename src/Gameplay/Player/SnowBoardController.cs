/*
 * Turns a mouse or single-touch horizontal drag into a steering value for the child Snowboarder. A
 * press sets a reference point, and holding sets the target from the drag distance. Each frame the
 * applied input eases toward that target, more slowly while airborne.
 */
using System;
using UnityEngine;

namespace Gameplay.Player {
  public class SnowBoardController : MonoBehaviour {
    [SerializeField]
    float smoothOnGround = 0.15f;

    [SerializeField]
    float smoothInAir = 1f;

    float maxDrag;

    [SerializeField, Range(-1, 1)]
    float currentInput;

    [SerializeField, Range(-1, 1)]
    float targetInput;

    Vector3 pressedPosition = Vector3.zero;

    Vector2 lastDrag = Vector2.zero;

    Snowboarder snowboarder;

    void Awake() {
      snowboarder = GetComponentInChildren<Snowboarder>();
      Input.multiTouchEnabled = false;
      // Half the screen width is full lock: a 540-pixel drag on a 1080-wide screen gives input 1.
      maxDrag = Screen.width / 2f;
    }

    float inputVelocity;
    void Update() {
      if (Input.GetMouseButtonDown(0)) OnPressed();
      // After release targetInput keeps its last value, so the board holds that steer.
      if (Input.GetMouseButton(0)) UpdateSnowboarderDirection();
      SmoothInput();
      snowboarder.MoveX(currentInput);
    }

    void OnPressed() {
      pressedPosition = Input.mousePosition;
      // small hack so that input start from the snowboarder current direction
      var currentDir = this.snowboarder.XVelocity / snowboarder.TurningForce;
      // With XVelocity/TurningForce of 0.5 and maxDrag 540, the origin moves 270 pixels left, so a
      // press that has not moved reads 0.5.
      pressedPosition.x -= currentDir * maxDrag;
    }

    void SmoothInput() {
      var smoothDuration = snowboarder.IsInAir ? smoothInAir : smoothOnGround;
      currentInput = Mathf.SmoothDamp(currentInput, targetInput, ref inputVelocity, smoothDuration);
    }
    void UpdateSnowboarderDirection() {
      lastDrag = Input.mousePosition - pressedPosition;
      targetInput = Mathf.Clamp(lastDrag.x / maxDrag, -1, 1);
    }
  }
}
