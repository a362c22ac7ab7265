/*
 * An editor Reset stretches the window to fill its parent exactly, with zero anchored position and
 * zero size offset.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyUtils.EasyUpgradeWindow
{
    public class Window : MonoBehaviour
    {
        public void Reset()
        {
            RectTransform rect_transform = (RectTransform)transform;
            rect_transform.anchoredPosition = Vector2.zero;
            rect_transform.anchorMin = Vector2.zero;
            rect_transform.anchorMax = Vector2.one;
            rect_transform.sizeDelta = Vector2.zero;
        }
    }
}
