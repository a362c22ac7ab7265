/*
 * Plays the upgrade tutorial once, the first time the menu wakes with enough money for a speed
 * upgrade; otherwise the component disables itself. OnMoneyChanged plays the "hide" state.
 */
using AlreNor.Services.CustomUserData;
using UI.Upgrade;
using UnityEngine;

namespace UI
{
	[RequireComponent(typeof(UpgradeMenu))]
	[RequireComponent(typeof(Animator))]
	public class TutorialTrigger : MonoBehaviour
	{
		
		private static bool IsTutorialPlayed
		{
			get { return DataSave.Get("IsTutorialPlayed", false); }
			set { DataSave.Set("IsTutorialPlayed", value); }
		}



		private void Awake()
		{
			if (ShouldTriggerTutorial())
			{
				TriggerTutorial();
			}
			else
			{
				enabled = false;
			}
		}

		private bool ShouldTriggerTutorial()
		{
			var enoughMoney = GetComponent<UpgradeMenu>().IsPurchasable(UpgradeMenu.Upgrade.Speed);
			return enoughMoney && !IsTutorialPlayed;
		}

		public void OnMoneyChanged()
		{
			var animator = GetComponent<Animator>();
			animator.enabled = true;
			// Playing on layer 0 at normalized time 0 restarts the state from its beginning.
			animator.Play("hide", 0, 0);
		}
		
		

		private void TriggerTutorial()
		{
			// The saved flag is set as soon as the tutorial shows, so later wakes skip it.
			IsTutorialPlayed = true;
			var animator = GetComponent<Animator>();
			animator.enabled = true;
			animator.Play("show", 0, 0);
		}
	}
}
