/*
 * Describes a level segment whose start and end points let LevelBuilder chain segments together.
 * Each point comes from an optional inspector transform. Otherwise it comes from the world bounds
 * of the first MeshCollider among the children: the start sits at the top of the near face and the
 * end at the bottom of the far face, so chained segments advance along +z and descend.
 */
using Entities.LevelDesign;
using UnityEngine;

namespace LevelDesign
{
    [SelectionBase]
    public class Pattern : MonoBehaviour
    {
        public Difficulty Difficulty;

        [SerializeField] private Transform manualStartPoint;
        [SerializeField] private Transform manualEndPoint;

        /// <summary>
        /// World-space bounds; needs a MeshCollider on this object or a child.
        /// </summary>
        private Bounds Bounds => GetComponentInChildren<MeshCollider>().bounds;

        public Vector3 GetStartPoint()
        {
            if (manualStartPoint != null)
            {
                return manualStartPoint.position;
            }
            
            return new Vector3(Bounds.center.x, Bounds.max.y, Bounds.min.z);
        }

        public Vector3 GetEndPoint()
        {
            if (manualEndPoint != null)
            {
                return manualEndPoint.position;
            }
            
            return new Vector3(Bounds.center.x, Bounds.min.y, Bounds.max.z);
        }

        /// <summary>
        /// Moves the whole pattern so its start point lands on point. For example, a pivot at
        /// (0,0,0) with its start at (0,5,-10) and point (0,-3,20) gives an offset of (0,5,-10) and
        /// a new position of (0,-8,30).
        /// </summary>
        public void SetStartPoint(Vector3 point)
        {
            Vector3 offset = GetStartPoint() - transform.position;
            transform.position = point - offset;
        }

        /// <summary>
        /// Draws translucent spheres of radius 10 in the editor: blue at the start and red at the
        /// end.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = new Color(0, 0, 1, 0.25f);
            Gizmos.DrawSphere(GetStartPoint(), 10);
            
            Gizmos.color = new Color(1, 0, 0, 0.25f);
            Gizmos.DrawSphere(GetEndPoint(), 10);
        }
    }
}
