using System.Collections.Generic;
using System.Linq;
using AlreNor.Services.DevTools.EventListener;
using Gameplay.Player;
using UnityEngine;

namespace UI.InGame
{
    /// <summary>
    /// Ranks the riders: those past the finish line in the order they crossed it ("finished" for
    /// bots, a won "victory" for the player), then the living others by how far down they are.
    /// </summary>
    public class RankIndicator : MonoBehaviour
    {
        private static readonly List<Snowboarder> finished = new List<Snowboarder>();

        private void Awake()
        {
            finished.Clear();
            EventListenerCenter.Default.SubscribeUntilDestroy<Snowboarder>("finished", gameObject, Finish);
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", gameObject, win =>
            {
                if (win) Finish(Snowboarder.Player());
            });
        }

        private static void Finish(Snowboarder snowboarder)
        {
            if (!finished.Contains(snowboarder)) finished.Add(snowboarder);
        }

        /// <summary>
        /// The player's rank, 1 for the leader.
        /// </summary>
        public static int PlayerRank
        {
            get
            {
                var player = Snowboarder.Player();
                if (finished.Contains(player)) return finished.IndexOf(player) + 1;
                var ahead = Snowboarder.FindContenders().Count(c => !c.IsDead && !finished.Contains(c)
                    && c.transform.position.z > player.transform.position.z);
                return finished.Count + ahead + 1;
            }
        }

        /// <summary>
        /// The first rider to finish, or while nobody has, the living rider furthest down.
        /// </summary>
        public static Snowboarder GetFirst()
        {
            var first = finished.Find(s => s != null);
            if (first != null) return first;
            return FindObjectsOfType<Snowboarder>().Where(s => !s.IsDead)
                .OrderByDescending(s => s.transform.position.z).FirstOrDefault();
        }

        public static bool IsPlayerLeading() => GetFirst() == Snowboarder.Player();
    }
}
