using System;
using System.Collections.Generic;
using System.Linq;

namespace AlreNor.Tools.Extensions
{
    public static class CollectionExtensions
    {
        public static T RandomElement<T>(this IList<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static T GetRandomElement<T>(this IList<T> list)
        {
            return list.RandomElement();
        }

        /// <summary>The element at index, counting round past the end: index 5 of 3 items gives item 2.</summary>
        public static T LoopElement<T>(this IList<T> list, int index)
        {
            return list[(index % list.Count + list.Count) % list.Count];
        }

        /// <summary>The enum value at index in declaration order, counting round past the last.</summary>
        public static T LoopElement<T>(this int index) where T : struct, Enum
        {
            return EnumUtils.GetValuesAsList<T>().LoopElement(index);
        }
    }

    public static class EnumUtils
    {
        public static IEnumerable<T> GetValues<T>() where T : struct, Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        public static List<T> GetValuesAsList<T>() where T : struct, Enum
        {
            return GetValues<T>().ToList();
        }
    }

    /// <summary>
    /// Hands out the items in a random order, each once, then shuffles them again.
    /// </summary>
    public class Shuffler<T>
    {
        private readonly List<T> _items;
        private int _next;

        public Shuffler(IEnumerable<T> items)
        {
            _items = items.ToList();
            _next = _items.Count;
        }

        public T GetNext()
        {
            if (_next >= _items.Count)
            {
                for (int i = _items.Count - 1; i > 0; i--)
                {
                    int j = UnityEngine.Random.Range(0, i + 1);
                    (_items[i], _items[j]) = (_items[j], _items[i]);
                }
                _next = 0;
            }
            return _items[_next++];
        }
    }

    /// <summary>
    /// Picks items with a chance in proportion to their weights: weights 3 and 1 give 75% and 25%.
    /// </summary>
    public class WeightedRandomizer<T>
    {
        private readonly List<KeyValuePair<int, T>> _entries = new List<KeyValuePair<int, T>>();
        private int _total;

        public void Add(int weight, T item)
        {
            _entries.Add(new KeyValuePair<int, T>(weight, item));
            _total += weight;
        }

        public T RandomElement()
        {
            int roll = UnityEngine.Random.Range(0, _total);
            foreach (KeyValuePair<int, T> entry in _entries)
            {
                if (roll < entry.Key)
                    return entry.Value;
                roll -= entry.Key;
            }
            return default;
        }
    }
}
