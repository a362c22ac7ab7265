// Stand-in for the NaughtyAttributes inspector plugin: the attributes the scripts carry. They only
// shape the editor's inspector, so at run time they mark members and do nothing else.
using System;

namespace NaughtyAttributes
{
    /// <summary>Edits a Vector2 field as a min/max range between the two limits.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class MinMaxSliderAttribute : Attribute
    {
        public MinMaxSliderAttribute(float minValue, float maxValue)
        {
        }
    }

    /// <summary>Shows a field in the inspector only while the named condition is true.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition)
        {
        }
    }

    /// <summary>Adds an inspector button with the given text that calls the method.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string text = null)
        {
        }
    }
}
