// Stand-in for the Unity engine's UI controls and layout: Selectable, Button (onClick), Canvas, GridLayoutGroup
// (values only, no layout pass) and RectOffset.
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        /// <summary>Layout is not computed, so there is nothing to update.</summary>
        public static void ForceUpdateCanvases() { }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        public bool interactable = true;
        public Transition transition = Transition.ColorTint;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;
    }
}
