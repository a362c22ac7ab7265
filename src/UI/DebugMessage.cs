/*
 * Exposes the text of the Text component on the same object; RequireComponent makes sure it
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Canvas), typeof(Text))]
    public class DebugMessage : MonoBehaviour
    {
        public string CurrentText
        {
            get => GetComponent<Text>().text;
            set => GetComponent<Text>().text = value;
        }
    }
}
