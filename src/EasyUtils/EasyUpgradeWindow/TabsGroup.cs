/*
 * Lays out child Tabs in a single-row grid and widens the spacing so the tabs span the full width.
 * Because of ExecuteInEditMode, this also runs in the editor on validation, resize and child
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyUtils.EasyUpgradeWindow
{
    [RequireComponent(typeof(GridLayoutGroup))]
    [ExecuteInEditMode]
    public class TabsGroup : MonoBehaviour
    {
        private GridLayoutGroup _gridLayoutGroup;
        
        private GridLayoutGroup gridLayoutGroup
        { 
            get 
            {
                if (_gridLayoutGroup == null)
                {
                    _gridLayoutGroup = GetComponent<GridLayoutGroup>();
                }
                return _gridLayoutGroup;
            }
        }

        internal Tab[] CurrentTabs { get { return GetComponentsInChildren<Tab>(); } }
        
        private Vector2 Size { get { return ((RectTransform)transform).rect.size; } }

        /// <summary>
        /// This function resize spacing to fill the tabs group
        /// </summary>
        private void CalculateSpacing()
        {
            var currentTabCount = CurrentTabs.Length;
            // With fewer than two tabs there is no gap to divide by.
            if (currentTabCount < 2)
            {
                gridLayoutGroup.spacing = new Vector2(0, gridLayoutGroup.spacing.y);
                return;
            }

            // The width left over after the cells is split across the gaps: width 500 with 3 cells
            // of 100 gives (500 - 300) / 2 = 100. If the cells are wider than the group, the
            // negative spacing is clamped to 0.
            float spacing = (Size.x - (currentTabCount * gridLayoutGroup.cellSize.x)) / (currentTabCount - 1);
            gridLayoutGroup.spacing = new Vector2(spacing < 0f ? 0f : spacing, gridLayoutGroup.spacing.y);
        }

        private void OnValidate()
        {
            CalculateSpacing();
        }

        private void OnRectTransformDimensionsChange()
        {
            CalculateSpacing();
            // The cells also take the group's full height.
            gridLayoutGroup.cellSize = new Vector2(gridLayoutGroup.cellSize.x, Size.y);
        }

        private void OnTransformChildrenChanged()
        {
            CalculateSpacing();
        }
        
        private void Reset()
        {
            gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
            gridLayoutGroup.constraintCount = 1;

            gridLayoutGroup.cellSize = new Vector2(100, Size.y);
        }
    }
}
