/*
 * Picks one time-of-day preset when the scene starts and applies it to the directional light, the
 * sun, moon and earth objects, fog, skybox, environment lighting and all loaded ColoredImage,
 * ColoredText and ColoredShadow objects. Start asks GetTimeOfDaySetting for a preset and passes it
 * to Apply. Nothing runs after that, so later level or list changes have no effect until the
 * component starts again. A special level uses its matching entry when one exists. Otherwise the
 * preset is chosen by level index, in blocks of changeEvery levels.
 */
using System.Collections.Generic;
using LevelDesign;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace FX
{
    public class DayNightCycle : MonoBehaviour
    {
        [SerializeField] private List<TimeOfDaySetting> settings;
        [SerializeField] private Light light;
        [SerializeField] private GameObject sun;
        [SerializeField] private GameObject moon;
        [SerializeField] private GameObject earth;
        [SerializeField] private List<SpecialTimeOfDaySetting> specialTimeOfDaySettings;
        /// <summary>
        /// Number of consecutive levels that share one preset; zero makes the integer division in
        /// GetTimeOfDaySetting throw.
        /// </summary>
        [SerializeField] private int changeEvery = 6;


        private void Start()
        {
            // With an empty preset list the scene keeps the lighting it was built with, even on a
            // special level that has its own entry.
            if (settings.Count == 0)
            {
                return;
            }

            var setting = GetTimeOfDaySetting();
            Apply(setting);
        }

        TimeOfDaySetting GetTimeOfDaySetting()
        {
            if (LevelBuilder.IsSpecialLevel)
            {
                // Find returns the first entry whose mode matches, so later duplicates are
                // ignored; with no match the index-based choice below is used.
                var specialSetting = specialTimeOfDaySettings.Find((daySetting) => daySetting.mode == LevelBuilder.CurrentSpecialLevel);
                if (specialSetting != null)
                {
                    return specialSetting.setting;
                }
            }
            
            // Integer division groups levels: with changeEvery 6, levels 0 to 5 give index 0 and
            // level 13 gives index 2, which is passed to LoopElement.
            var index = LevelBuilder.CurrentLevelIndex / changeEvery;
            return settings.LoopElement(index);     
        }

        void Apply(TimeOfDaySetting setting)
        {
            this.light.transform.rotation = Quaternion.Euler(setting.LightRotation);
            this.light.intensity = setting.LightIntensity;
            this.light.shadowStrength = setting.ShadowStrength;
            this.light.color = setting.LightColor;
            this.sun.SetActive(setting.SunActive);
            this.moon.SetActive(setting.MoonActive);
            this.earth.SetActive(setting.EarthActive);
            RenderSettings.fogColor = setting.FogColor;
            RenderSettings.skybox = setting.Skybox;
            this.sun.transform.position = setting.SunPosition;
            this.sun.GetComponent<LensFlare>().brightness = setting.SunIntensity;
            // Runs after the skybox is replaced so that environment lighting is recomputed from
            // the new one.
            DynamicGI.UpdateEnvironment();

            // FindObjectsOfTypeAll also returns inactive objects, so hidden UI already has the
            // colour when it is shown.
            var images = Resources.FindObjectsOfTypeAll<ColoredImage>();
            foreach (var image in images)
            {
                image.Color = setting.GuiColor;
            }

            var texts = Resources.FindObjectsOfTypeAll<ColoredText>();
            foreach (var text in texts)
            {
                text.Color = setting.GuiColor;
            }

            var shadows = Resources.FindObjectsOfTypeAll<ColoredShadow>();
            foreach (var shadow in shadows)
            {
                shadow.Color = setting.ShadowColor;
            }
        }

        /// <summary>
        /// Pairs a special level mode with the preset that overrides the index-based choice;
        /// serializable so the list can be edited in the inspector.
        /// </summary>
        [System.Serializable]
        class SpecialTimeOfDaySetting
        {
            public LevelDesign.SpecialModes.Mode mode;
            public TimeOfDaySetting setting;
        }
    }
}
