using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AlreNor.Services.GamingCloud.WorkspaceSettings;
using Cloud;
using UnityEngine;

namespace Example
{
    /// <summary>Starts the cloud stand-in and the engine's part: data path, assets, scenes in build order, scene 0.</summary>
    public static class Game
    {
        public static void Start(string dataPath = null)
        {
            StartCloud();
            Host.Reset(dataPath ?? Path.Combine(Path.GetTempPath(), "snowboard-example"));
            Assets.Register();
            Host.RegisterScene("Race", RaceScene.Build);
            Host.RegisterScene("Progression", OtherScenes.Progression);
            Host.RegisterScene("LootBox", OtherScenes.LootBox);
            CrossPromoScenes.Register();
            Host.LoadFirstScene();
            Host.Step(5);
        }

        /// <summary>The cloud stand-in on the port of settings.json, or a free one when that is taken; the client points at it.</summary>
        public static void StartCloud()
        {
            try
            {
                CloudServer.Start(new Uri(CloudSettings.BaseUrl).Port);
            }
            catch (HttpListenerException)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                CloudServer.Start(port);
            }
            CloudSettings.BaseUrl = CloudServer.BaseUrl;
        }

        public static void Stop() => CloudServer.Stop();
    }
}
