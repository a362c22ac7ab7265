/*
 * Inspector-created preset asset that holds every value DayNightCycle.Apply writes to the light,
 * sky objects, fog, skybox and tinted UI.
 */
using UnityEngine;

namespace FX
{
    [System.Serializable]
    [CreateAssetMenu]
    public class TimeOfDaySetting : ScriptableObject
    {
        public Vector3 LightRotation;
        public float LightIntensity;
        public float ShadowStrength;
        public Color LightColor;
        public bool SunActive;
        public bool MoonActive;
        public bool EarthActive;
        public Color FogColor;
        public Vector3 SunPosition;
        public float SunIntensity;
        public Material Skybox;
        /// <summary>
        /// Both tints default to the same colour, so a new asset colours UI and shadows alike until
        /// it is edited.
        /// </summary>
        public Color GuiColor = new Color(0.9137256f, 0.6078432f, 0.1490196f);
        public Color ShadowColor = new Color(0.9137256f, 0.6078432f, 0.1490196f);
    }
}
