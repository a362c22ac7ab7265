/*
 * Write-only Color that sets the required Text's color, looked up each time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FX {
    [RequireComponent(typeof(Text))]
    public class ColoredText : MonoBehaviour {
        public Color Color {
            set => GetComponent<Text>().color = value;
        }
    }
}
