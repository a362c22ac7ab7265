/*
 * In the editor, keeps a group object's name in sync with its tag and the number of CoinSpawn
 * objects beneath it; tag A with three spawns gives CoinGroup(A)[3]. An empty tag logs an error
 * and writes that message into the name.
 */
using Gameplay.Player;
using UnityEngine;

namespace LevelDesign
{
    public class CoinGroup : MonoBehaviour
    {
        [SerializeField]string groupTag;

        public string GroupTag => groupTag;

        void OnValidate()
        {
            if (string.IsNullOrEmpty(groupTag))
            {
                string NOTAG = "CoinGroup without a tag !";
                Debug.LogError(NOTAG);
                gameObject.name = NOTAG;
                return;
            }
            UpdateName();
        }

        private void UpdateName()
        {
            var spawnCount = GetSpawnCount();
            gameObject.name = $"CoinGroup({groupTag})[{spawnCount}]";
        }

        private int GetSpawnCount()
        {
            return GetComponentsInChildren<CoinSpawn>().Length;
        }

    }
}
