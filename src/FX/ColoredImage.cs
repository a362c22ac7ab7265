/*
 * Write-only Color that sets the required Image's color, looked up each time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FX {
    [RequireComponent(typeof(Image))]
    public class ColoredImage : MonoBehaviour {
        public Color Color {
            set => GetComponent<Image>().color = value;
        }
    }
}
