/*
 * Empty component marking the transform a Crown follows.
 */
using UnityEngine;

namespace Gameplay.Player {
  public class CrownSlot : MonoBehaviour { }
}
