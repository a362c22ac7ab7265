/*
 * Asset holding the fog start and end distances that Weather writes into RenderSettings.
 */
using UnityEngine;

namespace FX
{
    [CreateAssetMenu]
    public class WeatherConfig : ScriptableObject
    {
        public float fogStart;
        public float fogEnd;
    }
}
