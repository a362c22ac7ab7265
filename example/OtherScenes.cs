using System;
using System.Linq;
using AlreNor.Services.MetaGame.Chest.Unity;
using LevelDesign.SpecialModes;
using UI;
using UI.GameOver;
using UI.StartMenu;
using Shell.Template.Chests.UserChests;
using UnityEngine;
using UnityEngine.UI;
using static Example.Make;

namespace Example
{
    /// <summary>The scenes the code loads by name besides the race: the between-races progression and the loot box.</summary>
    public static class OtherScenes
    {
        /// <summary>"Progression": the four-race block, the coming special mode and its roulette, and back to a race.</summary>
        public static void Progression()
        {
            var camera = Node("Main Camera", null, typeof(Camera));
            camera.tag = "MainCamera";
            camera.SetActive(true);
            var root = Node("Progression", null, typeof(RectTransform), typeof(Canvas));
            var step = Ui("MetaGameProgression", root, typeof(Animator), typeof(MetaGameProgression));
            var progression = step.GetComponent<MetaGameProgression>();
            for (int i = 1; i <= 4; i++) Set<CurrentRaceDisplay>(Label("Race" + i, step, "", typeof(CurrentRaceDisplay)), "offset", i, "prefix", "", "suffix", "");
            Set<RaceLeftDisplay>(Label("RacesLeft", step, "", typeof(RaceLeftDisplay)), "prefix", "", "suffix", "");
            Set<RaceDisplay>(Label("RaceWord", step, "", typeof(RaceDisplay)), "prefix", "", "suffix", "");
            Label("NextSpecial", step, "", typeof(SpecialRaceName));
            // Spin runs once per scene: the button also hides itself, as set in the inspector.
            var spin = Button("SpinButton", step, "Spin", progression.SpinRoulette);
            spin.GetComponent<Button>().onClick.AddListener(() => spin.SetActive(false));
            Button("ContinueButton", step, "Next race", progression.GoToGameScene);

            var roulette = Ui("Roulette", root, typeof(Animator), typeof(Roulette));
            var cadres = Ui("cadres", roulette);
            foreach (var cadre in new[] { "cadre1", "cadre2", "cadre3BgWin", "cadre4", "cadre5" })
                Ui("Icon", Ui(cadre, cadres), typeof(Image));
            Set<Roulette>(roulette, "idleDuration", 5f, "hideableBanner", Label("RouletteBanner", roulette, "Spin for the next special race!"),
                "icons", Enum.GetValues<Mode>().Select(m => New(typeof(Roulette), "ModeIcon", "mode", m, "icon", Picture(m + "Icon"))).ToList());
            root.SetActive(true);
        }

        /// <summary>"LootBox": the player's chests, each with its open and speed-up buttons, and the way back.</summary>
        public static void LootBox()
        {
            var root = Node("LootBox", null, typeof(RectTransform), typeof(Canvas));
            Label("LootBoxTitle", root, "Your chests");
            var chests = Ui("Chests", root, typeof(CustomChestsContainerComponent));
            Set<CustomChestsContainerComponent>(chests, "ChestsContainer", Ui("ChestSlots", chests), "ChestPrefab", Assets.Chest);
            Button("BackButton", root, "Back", MenuDirector.GoToMainScene);
            root.SetActive(true);
        }
    }
}
