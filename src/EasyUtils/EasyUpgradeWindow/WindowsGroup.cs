/*
 * Keeps every child Window stretched to fill the group. It reapplies this when the group resizes,
 * its children change or the component is reset, and ExecuteInEditMode makes it work in the editor
 * too.
 */
using UnityEngine;

namespace EasyUtils.EasyUpgradeWindow
{
    [ExecuteInEditMode]
    public class WindowsGroup : MonoBehaviour
    {
        /// <summary>
        /// Finds windows at any depth below the group, but only active ones.
        /// </summary>
        internal Window[] CurrentWindows { get { return GetComponentsInChildren<Window>(); } }
        
        private void CalculatePositionAndSize()
        {

            foreach (Window window in CurrentWindows)
            {
                var rect = (RectTransform)window.transform;
                rect.anchoredPosition = Vector2.zero;
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.sizeDelta = Vector2.zero;
            }          
        }
            
        private void OnRectTransformDimensionsChange()
        {
            CalculatePositionAndSize();
        }
        
        private void OnTransformChildrenChanged()
        {
            CalculatePositionAndSize();
        }
        
        private void Reset()
        {
            CalculatePositionAndSize();
        }
    }
}
