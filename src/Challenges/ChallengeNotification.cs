/*
 * Shows the upgrade-style notification while a challenge completion is pending and not yet shown,
 * and clears that flag when disabled.
 */
using UI.Upgrade;

namespace Challenges
{
    public class ChallengeNotification : UpgradeNotification
    {
        private void OnDisable()
        {
            ChallengeManager.hasChallengeCompletionNotification = false;
        }

        protected override bool ShouldDisplay()
        {
            return !IsShown && ChallengeManager.hasChallengeCompletionNotification;
        }
    }
}
