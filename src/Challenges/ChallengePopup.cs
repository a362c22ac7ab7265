/*
 * Shows the current challenge's title, description, reward, goal and progress, refreshing the text
 * every frame while active and easing a progress bar toward progress over goal. It starts hidden
 * until Display is called, and every UI reference is optional.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Challenges
{
    public class ChallengePopup : MonoBehaviour
    {
        [SerializeField] private Text title;
        [SerializeField] private Text description;
        [SerializeField] private Text reward;
        [SerializeField] private Text currentProgress;
        [SerializeField] private Image progressBar;
        [SerializeField] private Text goal;
        [SerializeField] private float progressBarSmoothTime;
        [SerializeField] private Animator animator;
        private float progressBarVelocity;

        public bool isCompleted;

        private void Awake()
        {
            FillContent(ChallengeManager.CurrentChallenge);
            gameObject.SetActive(false);
            if (progressBar != null) progressBar.fillAmount = 0;
        }

        private void Update()
        {
            if(animator != null) animator.SetBool("isCompleted", isCompleted);
            FillContent(ChallengeManager.CurrentChallenge);
            UpdateCompletion();
        }

        private void UpdateCompletion()
        {
            Challenge challenge = ChallengeManager.CurrentChallenge;

            if (challenge is not null && progressBar != null)
            {
                // The bar moves only while the first animator layer is outside its "Idle" state.
                // This reads the first Animator found on this object or its children.
                AnimatorStateInfo stateinfo = GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0);
                if (!stateinfo.IsName("Idle")) 
                {
                    if (challenge.IsCompleted())
                    {
                        progressBar.fillAmount = 1f;
                    }
                    else
                    {
                        // Eases toward currentProgress / goal on unscaled time, so it still
                        // animates while the time scale is zero: progress 3 of goal 4 gives a
                        // target of 0.75.
                        progressBar.fillAmount = Mathf.SmoothDamp(progressBar.fillAmount, (float) challenge.currentProgress / challenge.goal, ref progressBarVelocity, progressBarSmoothTime
                            , float.MaxValue, Time.unscaledDeltaTime);
                    }
                }
            }
        }

        public void Display()
        {
            gameObject.SetActive(true);
        }

        protected void FillContent(Challenge challenge)
        {
            // With no challenge set, the text keeps its last values.
            if (challenge == null) return;

            if (title != null) title.text = challenge.title;
            if (description != null) description.text = challenge.FullDescription();
            if (reward != null) reward.text = MoneyFormatter.FormatWithoutCurrencySign(challenge.reward);
            if (goal != null) goal.text = $"{challenge.goal}";
            if (currentProgress != null) currentProgress.text = $"{challenge.currentProgress}";
        }
    }
}
