/*
 * Writes a formatted reward amount into the required Text component.
 */
using AlreNor.Tools.Extensions;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;

namespace UI.WelcomeBack
{
    [RequireComponent(typeof(Text))]
    public class WelcomeBackAmountDisplay : MonoBehaviour
    {
        public void SetReward(int reward)
        {
            GetComponent<Text>().text = MoneyFormatter.Format(reward);
        }
    }
}
