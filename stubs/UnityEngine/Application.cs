// Stand-in for the Unity engine's Application: a player on a phone with the
// data path the host sets; OpenURL prints a line.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "game-persistent");
        public static bool isEditor => false;
        public static string identifier => "com.example.snowboard";
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static event Action lowMemory;

        public static void OpenURL(string url) => Console.WriteLine($"[Application.OpenURL] {url}");
    }
}
