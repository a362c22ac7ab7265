/*
 * Shows the assigned challenge popup when AnimationTrigger is called.
 */
using UnityEngine;

namespace UI.GameOver
{
    public class FallMenu : MonoBehaviour
    {
        [SerializeField] private Challenges.ChallengePopup popup;

        private void AnimationTrigger()
        {
            popup.Display();
        }
    }
}
