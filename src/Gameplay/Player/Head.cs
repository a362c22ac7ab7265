/*
 * Plays a fail effect and tells the parent Snowboarder it fell on its head.
 */
using UnityEngine;

namespace Gameplay.Player {
  [RequireComponent(typeof(Collider))]
  public class Head : MonoBehaviour {
    [SerializeField]
    LayerMask killedBy;
    [SerializeField]
    ParticleSystem failFx;
    void OnTriggerEnter(Collider other) {
      var layer = other.gameObject.layer;
      // Passes only if OR-ing the layer's bit into killedBy changes nothing, i.e. the bit is
      // already set.
      if ((int) killedBy != (((int) killedBy) | (1 << layer))) return;
      failFx.gameObject.SetActive(true);
      failFx.Play();
      var snowboarder = this.GetComponentInParent<Snowboarder>();
      snowboarder.OnFellOnHead();
    }
  }
}
