using System;
using System.Linq;
using AlreNor.Services.CustomUserData;
using Gameplay;
using Gameplay.Player;
using LevelDesign.SpecialModes;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class GameMetaTests : IDisposable
    {
        readonly ITestOutputHelper o;
        public GameMetaTests(ITestOutputHelper o) { this.o = o; }
        public void Dispose() => Example.Game.Stop();

        [Fact]
        public void Explore()
        {
            Play.StartGame();
            foreach (var level in new[] { 3, 7, 11, 15, 19 })
            {
                DataSave.Set("current_level", level);
                Play.Run("load 0", "wait 0.6");
                var p = Snowboarder.Player();
                var cam = UnityEngine.Object.FindObjectOfType<GameCamera>();
                var anchor = p.GetComponentInChildren<CameraAnchor>();
                var bot = Snowboarder.FindContenders()[0];
                o.WriteLine($"{level} {LevelDesign.LevelBuilder.CurrentSpecialLevel} {p.name} grav={Physics.gravity} boost={p.boosterSpeedBoost} bot={bot.boosterSpeedBoost} scale={p.transform.localScale} minD={p.minDistanceFromGround} anchor={anchor.transform.parent.name}:{anchor.transform.localPosition} layer2={p.GetComponentInChildren<Animator>().GetLayerWeight(2)}/{bot.GetComponentInChildren<Animator>().GetLayerWeight(2)} rot={p.GetComponent<SnowboarderRotor>().rotationSpeed} land={p.GetComponent<SnowboarderRotor>().isLandBoostEnabled} fov={cam.maxFov} sky={RenderSettings.skybox?.name} modes={Host.SceneObjects().Count(g => g.name == "SpecialMode")} ignore={Physics.GetIgnoreLayerCollision(8, 9)}");
                Play.Run("click StartButton", "wait 1");
                o.WriteLine($"  after start: smoothing={cam.positionSmoothing} body={p.GetComponentInChildren<SkinnedMeshRenderer>().enabled} modes={Host.SceneObjects().Count(g => g.name == "SpecialMode")} camAnchor={cam.cameraAnchor?.transform.parent?.name}");
            }
        }
    }
}
