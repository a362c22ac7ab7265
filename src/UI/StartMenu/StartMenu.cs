/*
 * Controls the main menu. Awake hides the in-game canvas and reports the "mainmenu" menu, and
 * disabling the menu reports "game". StartGame broadcasts "gamestart", swaps to the in-game canvas
 * and hides the in-game GUI on "victory".
 */
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Analytics;
using UI.InGame;
using UnityEngine;

namespace UI.StartMenu
{
	public class StartMenu : MonoBehaviour
	{
		[SerializeField] private GameObject inGameCanvas;
		private float menuAwakeTime;

		private void Awake()
		{
			menuAwakeTime = Time.time;
			inGameCanvas.gameObject.SetActive(false);
			GameEvents.OpenMenu("mainmenu");
		}

        private void OnDisable()
		{
			GameEvents.OpenMenu("game");
		}

		public void StartGame()
		{
			if (!CanStart())
			{
				return;
			}

			EventListenerCenter.Default.Trigger("gamestart", true);
			gameObject.SetActive(false);
			inGameCanvas.SetActive(true);


			EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", gameObject, GameOver);
		}

		private bool CanStart()
		{
			// Ignores starts in the first half second after Awake; for example, a tap at 0.3 s
			// does nothing.
			return (menuAwakeTime >= 0 && Time.time - menuAwakeTime >= 0.5f);
		}
		
		public void Hide()
		{
			// Toggles only direct children, so the menu object itself stays active.
			foreach (Transform t in transform)
			{
				t.gameObject.SetActive(false);
			}
		}
		
		public void Show()
		{
			foreach (Transform t in transform)
			{
				t.gameObject.SetActive(true);
			}
		}
		
		private void GameOver(bool obj)
		{
			inGameCanvas.GetComponentInChildren<InGameGui>(true).gameObject.SetActive(false);
		}
	}
}
