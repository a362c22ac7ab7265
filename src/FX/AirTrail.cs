/*
 * Follows the target's world pose in LateUpdate, after that frame's Update calls.
 */
using UnityEngine;

namespace FX {
    public class  AirTrail : MonoBehaviour {
        [SerializeField] Transform target;
        
        void LateUpdate() {
            transform.SetPositionAndRotation(target.position, target.rotation);
        }
    }
}
