using System;
using System.Collections.Generic;

namespace AlreNor.Services.MetaGame.Chest
{
    /// <summary>
    /// Where the player's chests are cached, offline and online alike.
    /// </summary>
    public static class ChestController
    {
        public const string CACHE_KEY = "USER_CHESTS";
    }

    /// <summary>
    /// Picks an item at random in proportion to its weight; an item of weight zero is never picked.
    /// </summary>
    public class WeightedRandomizer<T>
    {
        private readonly List<KeyValuePair<int, T>> _items = new List<KeyValuePair<int, T>>();
        private int _total;

        public void Add(int weight, T item)
        {
            _items.Add(new KeyValuePair<int, T>(weight, item));
            _total += Math.Max(weight, 0);
        }

        /// <summary>Throws when no item has a positive weight.</summary>
        public T RandomElement()
        {
            int rand = UnityEngine.Random.Range(0, _total);
            foreach (KeyValuePair<int, T> item in _items)
            {
                if (item.Key <= 0)
                    continue;
                rand -= item.Key;
                if (rand < 0)
                    return item.Value;
            }
            throw new InvalidOperationException("No item with a positive weight");
        }
    }
}
