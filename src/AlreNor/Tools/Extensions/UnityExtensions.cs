using System;
using System.Collections;
using UnityEngine;

namespace AlreNor.Tools.Extensions
{
    public enum RESCALE_MODE
    {
        /// <summary>The whole rect fits inside the area.</summary>
        FIT
    }

    public static class UnityExtensions
    {
        /// <summary>Plays the state on layer 0 and ends when it has run once through.</summary>
        public static IEnumerator PlayAndWaitAnimationEnd(this Animator animator, string stateName)
        {
            animator.Play(stateName);
            yield return null;
            while (animator.GetCurrentAnimatorStateInfo(0).IsName(stateName) && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
                yield return null;
        }

        /// <summary>Changes only the world coordinates given.</summary>
        public static void SetPosition(this Transform transform, float? x = null, float? y = null, float? z = null)
        {
            Vector3 position = transform.position;
            transform.position = new Vector3(x ?? position.x, y ?? position.y, z ?? position.z);
        }

        /// <summary>Scales the rect's size to the area as the mode says, keeping its aspect ratio.</summary>
        public static void Rescale(this RectTransform rectTransform, float width, float height, RESCALE_MODE mode)
        {
            Vector2 size = rectTransform.sizeDelta;
            rectTransform.sizeDelta = size * Mathf.Min(width / size.x, height / size.y);
        }

        /// <summary>Runs action on the first frame where condition holds.</summary>
        public static Coroutine Wait(this MonoBehaviour behaviour, Func<bool> condition, Action action)
        {
            return behaviour.StartCoroutine(WaitFor(condition, action));
        }

        private static IEnumerator WaitFor(Func<bool> condition, Action action)
        {
            while (!condition())
                yield return null;
            action();
        }
    }
}
