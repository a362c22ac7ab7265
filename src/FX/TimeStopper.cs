/*
 * Freeze plays a dip in the time scale. Each frame the coroutine sets the scale to the curve's
 * value at the elapsed real time, with Lerp clamping it to 0–1, and it restores 1 after
 * freezeDuration real seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FX
{
    public class TimeStopper : MonoBehaviour
    {
        [SerializeField, Range(0, 10)] private float freezeDuration;
        [SerializeField] private AnimationCurve curve;

        public void Freeze()
        {
            Time.timeScale = 1;
            // Stopping an earlier run first keeps two loops from writing the time scale at once.
            StopAllCoroutines();
            StartCoroutine(FreezeCoroutine());
        }

        IEnumerator FreezeCoroutine()
        {
            float t = 0f;
            while (t < freezeDuration)
            {
                Time.timeScale = Mathf.Lerp(0, 1, curve.Evaluate(t));
                yield return null;
                // Unscaled time keeps the loop advancing while the scale is near 0.
                t += Time.unscaledDeltaTime;
            }

            Time.timeScale = 1;
        }
    }
}
