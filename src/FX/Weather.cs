/*
 * Eases fog distances from a fixed start config to a randomly picked one. Awake picks the target
 * and applies the start values at once. The "gamestart" event records the start time and turns on
 * interpolation. After that, Update blends the start and target fog by the curve's output. Once
 * that output reaches 1, Stop snaps to the target values and disables the component.
 */
using System.Collections.Generic;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace FX
{
    public class Weather : MonoBehaviour
    {
        [SerializeField] private float startDuration;
        [SerializeField] private WeatherConfig startConfig;
        [SerializeField] private List<WeatherConfig> weathers;
        [SerializeField] private AnimationCurve interpolationCurve;
        private WeatherConfig currentWeather;
        private float startTime;
        private bool isInterpolating;

        void Awake()
        {
            Randomize();
            ApplyWeather(startConfig);

            // Time.time only advances with the time scale; the easing counts from race start.
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", gameObject,
                (b) => { startTime = Time.time; isInterpolating = true; });
        }

        void Update()
        {
            if (!isInterpolating)
            {
                return;
            }

            float currentTime = Time.time - startTime;
            // With startDuration 2, one second after race start the curve is sampled at 0.5; zero
            // duration divides by zero.
            float t = currentTime / startDuration;
            // The curve maps progress to a blend weight; a curve that never reaches 1 keeps Update
            // running and leaves the fog mid-blend.
            t = interpolationCurve.Evaluate(t);
            RenderSettings.fogStartDistance = Mathf.Lerp(startConfig.fogStart, currentWeather.fogStart, t);
            RenderSettings.fogEndDistance = Mathf.Lerp(startConfig.fogEnd, currentWeather.fogEnd, t);

            // Completion depends on the curve's output, not on raw elapsed time.
            if (t >= 1)
            {
                Stop();
            }
        }

        static void ApplyWeather(WeatherConfig weatherConfig)
        {
            RenderSettings.fogStartDistance = weatherConfig.fogStart;
            RenderSettings.fogEndDistance = weatherConfig.fogEnd;
        }

        void Stop()
        {
            ApplyWeather(currentWeather);
            // Disabling ends the Update calls; isInterpolating stays true.
            this.enabled = false;
        }


        /// <summary>
        /// Public so the target fog can be re-rolled; a call during the blend moves the end point
        /// of the interpolation already under way.
        /// </summary>
        public void Randomize()
        {
            currentWeather = weathers.RandomElement();
        }
    }
}
