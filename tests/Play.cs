using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;

namespace Tests
{
    /// <summary>Starts scenarios the way the example does: the whole game, or the SDK alone over the cloud stand-in.</summary>
    public static class Play
    {
        public static string NewDataPath() => Path.Combine(Path.GetTempPath(), "snowboard-tests", Guid.NewGuid().ToString("N"));

        /// <summary>The game as `dotnet run --project example` starts it, on a fresh device unless a data path is given.</summary>
        public static string StartGame(string dataPath = null)
        {
            dataPath ??= NewDataPath();
            Game.Start(dataPath);
            return dataPath;
        }

        /// <summary>Runs typed commands as the example reads them; returns what they printed.</summary>
        public static string Run(params string[] lines) => string.Join("\n", lines.Select(Commands.Run));

        /// <summary>An empty scene on a fresh device with the cloud stand-in answering.</summary>
        public static string StartSdk(string dataPath = null)
        {
            Game.StartCloud();
            dataPath ??= NewDataPath();
            Host.Reset(dataPath);
            return dataPath;
        }
    }
}
