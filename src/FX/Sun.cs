/*
 * Each frame sets this object's z to the player's z plus zOffset, using the SetPosition extension.
 */
using Gameplay.Player;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace FX
{
    public class Sun : MonoBehaviour
    {
        [SerializeField] private float zOffset;
        void Update()
        {
            var playerPosition = Snowboarder.Player().transform.position;
            var zPosition = playerPosition.z + this.zOffset;
            transform.SetPosition(z: zPosition);
        }
    }
}
