using UnityEngine;

namespace UI.InGame
{
    /// <summary>
    /// Root of the in-race interface; riders play its flip boost and failed flip effects.
    /// </summary>
    public class InGameGui : MonoBehaviour
    {
        public Animator flipBoostFx;
        public Animator failBoostFx;
    }
}
