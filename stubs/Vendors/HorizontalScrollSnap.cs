// Stand-in for the Unity UI Extensions' HorizontalScrollSnap: a paged horizontal scroll view whose
// OnSelectionPageChangedEvent is invoked with the new page index when the page changes.
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public class SelectionPageChangedEventHandler
        {
            private UnityAction<int> _listeners;

            public void AddListener(UnityAction<int> call)
            {
                _listeners += call;
            }

            public void RemoveListener(UnityAction<int> call)
            {
                _listeners -= call;
            }

            public void Invoke(int page)
            {
                _listeners?.Invoke(page);
            }
        }

        public SelectionPageChangedEventHandler OnSelectionPageChangedEvent = new SelectionPageChangedEventHandler();
    }
}
