/*
 * Runs the between-race progression screen. On enable it resets timeScale to 1 and passes the
 * animator the race's place in the special-level cycle. Its public methods spin the roulette or
 * return to scene 0.
 */
using LevelDesign;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.ExternalServices.Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UI
{
	[RequireComponent(typeof(Animator))]
	public class MetaGameProgression : MonoBehaviour
	{
        private int index;
		private Animator animator;

		private void OnEnable()
		{
            Time.timeScale = 1;
			animator = GetComponent<Animator>();
            // With an interval of 4, level index 6 gives 2.
            index = LevelBuilder.CurrentLevelIndex % LevelBuilder.SpecialLevelInterval;
			animator.SetInteger("index", index);
		}
	
		public void SpinRoulette()
		{
			var roulette = FindObjectOfType<Roulette>();
			if (roulette != null)
			{
				roulette.Spin();
			}
		}
	
		public void GoToGameScene()
		{
			var adsCenter = AdsCenter.Instance;
			GameEvents.OpenMenu("adstime");
			if (adsCenter == null)
			{
			}
			else
			{
				adsCenter.DisplayEndGameInterstitial().Finally(
					() =>
					{
						
					}
				);
			}

			// The load doesn't wait for the ad to finish.
			SceneManager.LoadScene(0);
		}
	}
}
