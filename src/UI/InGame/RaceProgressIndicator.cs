using Gameplay;
using Gameplay.Player;
using UnityEngine;

namespace UI.InGame
{
    /// <summary>
    /// Measures the race from where the player stands when this starts to the FinishLine.
    /// </summary>
    public class RaceProgressIndicator : MonoBehaviour
    {
        private static float startZ;
        private static float finishZ;

        /// <summary>
        /// The player's share of the way from the start to the finish line, from 0 to 1.
        /// </summary>
        public static float CurrentProgress =>
            Mathf.Clamp01((Snowboarder.Player().transform.position.z - startZ) / (finishZ - startZ));

        private void Start()
        {
            startZ = Snowboarder.Player().transform.position.z;
            finishZ = FindObjectOfType<FinishLine>().transform.position.z;
        }
    }
}
