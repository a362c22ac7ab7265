/*
 * Shows a random sprite from allFlags on this object's Image component when it wakes.
 */
using System.Collections.Generic;
using AlreNor.Tools.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class Flag : MonoBehaviour
    {
        [SerializeField] private List<Sprite> allFlags;

        private void Awake()
        {
            GetComponent<Image>().sprite = allFlags.RandomElement();
        }
    }
}
