/*
 * Feeds the Rank value to this object's Animator and shows the challenge popup when
 * AnimationTrigger is called.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace UI.GameOver
{
    public class FinishLineMenu : MonoBehaviour
    {
        public int Rank;

        [SerializeField] private Challenges.ChallengePopup popup;
        
        private Animator animator;
        
        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        [UsedImplicitly]
        private void AnimationTrigger()
        {
            popup.Display();
        }
        
        /// <summary>
        /// Pushes Rank every frame, so changes made by other code reach the Animator's Rank
        /// parameter.
        /// </summary>
        private void Update()
        {
            animator.SetInteger("Rank", Rank);
        }
    }
}
