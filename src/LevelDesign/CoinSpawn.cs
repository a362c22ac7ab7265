/*
 * Shows a spawn position in the Scene view as a yellow sphere of radius one.
 */
using Gameplay.Player;
using UnityEngine;

namespace LevelDesign
{
    public class CoinSpawn : MonoBehaviour
    {

        void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(transform.position, 1f);
        }

    }
}
