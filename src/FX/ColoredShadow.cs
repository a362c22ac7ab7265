/*
 * Write-only Color that sets the required Shadow's effectColor, looked up on each set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FX {
    [RequireComponent(typeof(Shadow))]
    public class ColoredShadow : MonoBehaviour {
        public Color Color {
            set => GetComponent<Shadow>().effectColor = value;
        }
    }
}
