/*
 * Marks the point the game camera moves toward, and draws a translucent red sphere there while
 * selected in the editor.
 */
using UnityEngine;

namespace Gameplay
{
    [SelectionBase]
    public class CameraAnchor : MonoBehaviour
    {
        void OnDrawGizmosSelected()
        {
            Gizmos.color = new Color(1, 0, 0, .25f);
            Gizmos.DrawSphere(transform.position, 0.1f);
        }
    }
}
