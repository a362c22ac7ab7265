/*
 * Marks the point the game camera looks at, and draws an opaque green sphere there while selected
 * in the editor.
 */
using UnityEngine;

namespace Gameplay
{
    [SelectionBase]
    public class CameraTarget : MonoBehaviour
    {
        void OnDrawGizmosSelected()
        {
            Gizmos.color = new Color(0, 1, 0);
            Gizmos.DrawSphere(transform.position, 0.1f);
        }
    }
}
