/*
 * Pairs each Tab with the Window at the same child position into a Frame and shows one frame at a
 * time. Awake finds the two groups, claims the static Tab.onClick, builds the frames and shows the
 * first one. A click maps back to its frame index; every tab is then toggled, onToggleTab is
 * notified, and the chosen window is raised and its tab's toggledObj activated. Reset builds any
 * missing groups and splits the window into a top third for tabs and the rest for windows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace EasyUtils.EasyUpgradeWindow
{
    public class UpgradeWindow : MonoBehaviour
    {
        [SerializeField] private Transform _shownTabHolder;
        private List<Frame> _frames;
        private TabsGroup _tabsGroup;
        private WindowsGroup _windowsGroup;
        private Frame _currentShownFrame;
        public UnityEngine.Events.UnityAction<int, bool> onToggleTab;
        
        private bool _shownFrameSet;
        private Vector2 Size { get { return ((RectTransform)transform).rect.size; } }

        private void Awake()
        {
            if (_shownTabHolder == null)
            {
                _shownTabHolder = transform;
            }

            if (_frames == null)
            {
                _frames = new List<Frame>();
            }

            _tabsGroup = GetComponentInChildren<TabsGroup>();
            _windowsGroup = GetComponentInChildren<WindowsGroup>();

            // Overwrites any previous handler, so from now on tabs report to this window.
            Tab.onClick = OnClickTab;

            CreateInitialTabs();
        }

        private void CreateInitialTabs()
        {
            // Pairs by index up to the shorter list; extra tabs or windows get no frame.
            for (int i = 0; i < _tabsGroup.CurrentTabs.Length && i < _windowsGroup.CurrentWindows.Length; i++)
            {
                CreateFrame(_tabsGroup.CurrentTabs[i], _windowsGroup.CurrentWindows[i]);
            }
            // Shows the first frame. With no frames, the loop does nothing and ToggleTo returns.
            OnClickTab(0);
        }

        private void OnClickTab(Tab clicked_tab)
        {
            // An unknown tab (one without a window, or another window's) gives -1 and changes
            // nothing.
            int index = _frames.FindIndex(f => f.tab == clicked_tab);
            if (index < 0) return;
            OnClickTab(index);
        }

        private void OnClickTab(int clicked_index)
        {
            // onToggleTab fires once per frame, before that tab's own Toggle, with true only for
            // the clicked index.
            for (int i = 0; i < _frames.Count; i++)
            {
                bool shown = i == clicked_index;
                if (onToggleTab != null)
                {
                    onToggleTab.Invoke(i, shown);
                }
                _frames[i].shown = shown;
                _frames[i].tab.Toggle(shown);
            }

            ToggleTo(clicked_index);
        }

        private void ToggleTo(int clicked_index)
        {
            // Only indexes past the end return early, and by then the loop above has already
            // marked every frame hidden.
            if (clicked_index >= _frames.Count)
            {
                return;
            }
            var frame = _frames[clicked_index];                      
            // Windows are never deactivated here; the chosen one is moved to last sibling so it
            // draws over the others.
            frame.window.transform.SetAsLastSibling();
            foreach (var other in _frames)
            {
                other.shown = false;
                other.tab.toggledObj.SetActive(false);
            }
            frame.shown = true;
            frame.tab.toggledObj.SetActive(true);
            _currentShownFrame = frame;
        }


        #region Frame creation

        [Serializable]
        private class Frame
        {
            internal bool shown = false;
            internal Tab tab;
            internal int startingObjIndex;
            internal Window window;
        }

        private void CreateFrame(Tab tab, Window window)
        {
            Frame frame = new Frame();
            frame.tab = tab;
            frame.startingObjIndex = tab.toggledObj.transform.GetSiblingIndex();
            // Every toggled object starts hidden until ToggleTo activates one.
            frame.tab.toggledObj.SetActive(false);
            frame.window = window;

            _frames.Add(frame);
        }

        #endregion

        #region Utilities TabsGroup && WindowsGroup creation
        private void Reset()
        {
            TabsGroup tabsGroup = GetComponentInChildren<TabsGroup>();
            WindowsGroup windowsGroup = GetComponentInChildren<WindowsGroup>();
            if (tabsGroup == null)
            {
                // Only groups not already present among the children are created.
                tabsGroup = AddGroup("[TABS_GROUP]", typeof(TabsGroup), this.transform) as TabsGroup;
            }

            if (windowsGroup == null)
            {
                windowsGroup = AddGroup("[WINDOW_GROUP]", typeof(WindowsGroup), this.transform) as WindowsGroup;
            }

            if (tabsGroup == null)
            {
                Debug.LogErrorFormat("Error : no TabsGroup window found");
                return;
            }

            if (windowsGroup == null)
            {
                Debug.LogErrorFormat("Error : no WindowGroup window found");
                return;
            }

            // Tabs anchor to the top edge and windows to the bottom edge, both across the full
            // width, with heights of one third and two thirds: a 300-high window gives 100 and
            // 200.
            TrySetPosition((RectTransform)tabsGroup.transform, new Vector2(0, 1), new Vector2(1, 1), new Vector2(0.5f, 1), new Vector2(0, Size.y / 3f));
            TrySetPosition((RectTransform)windowsGroup.transform, new Vector2(0, 0), new Vector2(1, 0), new Vector2(0.5f, 0), new Vector2(0, Size.y / 3f * 2));
        }

        private void TrySetPosition(RectTransform group_rect_transform, Vector2 anchor_min, Vector2 anchor_max, Vector2 pivot, Vector2 size)
        {
            group_rect_transform.anchorMin = anchor_min;
            group_rect_transform.anchorMax = anchor_max;
            group_rect_transform.pivot = pivot;
            group_rect_transform.sizeDelta = size;
            group_rect_transform.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Creates a named child with a RectTransform at local origin and unit scale, then adds and
        /// returns the requested component.
        /// </summary>
        public static Component AddGroup(string go_name, Type type, Transform parent)
        {
            GameObject go = new GameObject();
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.name = go_name;
            return go.AddComponent(type);
        }
        #endregion
    }
}
