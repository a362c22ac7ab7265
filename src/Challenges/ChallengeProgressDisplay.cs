/*
 * Fills the text fields and progress bar once, on Start, from the current challenge. Unlike
 * ChallengePopup, it checks neither the references nor the challenge for null.
 */
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Challenges {
public class ChallengeProgressDisplay : MonoBehaviour, IPointerClickHandler {
    [SerializeField] private Text title;
    [SerializeField] private Text description;
    [SerializeField] private Text reward;
    [SerializeField] private Text currentProgress;
    [SerializeField] private Image progressBar;
    [SerializeField] private Text goal;
    [SerializeField] private bool canHide;
    private bool isShown = false;

    private void Start()
    {
        UpdateDisplay();
    }

    /// <summary>
    /// Reads the static state only once, so later progress is not reflected.
    /// </summary>
    private void UpdateDisplay()
    {
        Challenge challenge = ChallengeManager.CurrentChallenge;
        
        title.text = challenge.title;
        description.text = challenge.FullDescription();
        reward.text = MoneyFormatter.FormatWithoutCurrencySign(challenge.reward);
        goal.text = $"{challenge.goal}";
        currentProgress.text = $"{challenge.currentProgress}";

        // A direct fill with no easing: progress 2 of goal 5 gives 0.4.
        progressBar.fillAmount = (float)challenge.currentProgress / challenge.goal;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        isShown = !isShown;
    }
}
}
