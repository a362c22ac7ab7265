/*
 * Special mode that divides global gravity by 5 while it exists and multiplies it back on destroy;
 * a y of -10 becomes -2. It also pulls coins within 42 units toward the player at 100 units per
 * second.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay.Player;
using UnityEngine;

namespace LevelDesign.SpecialModes
{
    public class MoonGravityMode : MonoBehaviour
    {
        private List<Coin> coins;
        private const float Speed = 100;
        private const float MagnetThreshold = 42;
        private const int GravityDenominator = 5;

        private void Awake()
        {
            Physics.gravity /= GravityDenominator;
        }

        private void OnDestroy()
        {
            Physics.gravity *= GravityDenominator;
        }

        private void Start()
        {
            coins = FindObjectsOfType<Coin>().ToList();
        }

        private void Update()
        {
            // Drops coins that have been destroyed, since destroyed Unity objects compare equal to
            // null.
            coins = coins.FindAll(c => c != null);
            
            foreach (Coin coin in coins)
            {
                Vector3 difference = Snowboarder.Player().transform.position - coin.transform.position;
                // Compares squared lengths to avoid a square root: 42 squared is 1764.
                if (difference.sqrMagnitude > MagnetThreshold * MagnetThreshold)
                {
                    continue;
                }
                
                coin.transform.Translate(Speed * difference.normalized * Time.deltaTime, Space.World);
            }
        }
    }
}
