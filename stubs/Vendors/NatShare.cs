// Stand-in for NatShare, the device's native share sheet: ShareImage writes the shared PNG and its
// message to Application.persistentDataPath/NatShare/ (shared.png, shared.txt), then calls back.
using System;
using System.IO;
using UnityEngine;

namespace NatShareU
{
    public static class NatShare
    {
        public static readonly NatShareImplementation Implementation = new NatShareImplementation();
    }

    public class NatShareImplementation
    {
        /// <summary>
        /// Returns true once the image and message are handed on; the callback runs when sharing ends.
        /// </summary>
        public bool ShareImage(byte[] pngData, string message, Action callback)
        {
            var folder = Path.Combine(Application.persistentDataPath, "NatShare");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "shared.png"), pngData);
            File.WriteAllText(Path.Combine(folder, "shared.txt"), message);
            Debug.Log("[NatShare] ShareImage " + message);
            callback();
            return true;
        }
    }
}
