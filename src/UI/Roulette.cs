/*
 * Runs the special-mode roulette. Spin fills each frame with a mode icon, plays "Start" and
 * schedules a stop after idleDuration; releasing the mouse button mid-spin stops it early, and
 * Stop plays "End". The frame named "cadre3BgWin" gets the current special mode's icon, and the
 * other frames get other modes drawn through a Shuffler.
 */
using System.Collections;
using System.Collections.Generic;
using LevelDesign;
using LevelDesign.SpecialModes;
using AlreNor.Tools.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace UI
{
	public class Roulette : MonoBehaviour
	{

		[SerializeField] private List<ModeIcon> icons;
		[SerializeField] private float idleDuration = 5f;
		[SerializeField] private GameObject hideableBanner;
		private Animator animator;
		

		private bool stopping;
		private bool spinning;

		private MetaGameProgression metaGameProgression;

		[System.Serializable]
		private class ModeIcon
		{
			public Mode mode;
			public Sprite icon;
		}

		private void Awake()
		{
			metaGameProgression = FindObjectOfType<MetaGameProgression>();
			animator = GetComponentInChildren<Animator>();
			if (LevelBuilder.IsSpecialLevel)
			{
				// On a special level this banner is hidden before any spin.
				hideableBanner.SetActive(false);
			}
		}

		private void Update()
		{
			if (Input.GetMouseButtonUp(0) && spinning)
			{
				Stop();
			}
		}

		public void Spin()
		{
			RandomizeIcons();
			spinning = true;
			animator.Play("Start");

			StartCoroutine(DelayedStop());
		}

		private void RandomizeIcons()
		{
			var currentMode = icons.Find(mi => mi.mode == LevelBuilder.CurrentSpecialLevel);
			// Dropping the current mode keeps it out of the shuffle pool used for the other
			// frames.
			icons.Remove(currentMode);
			var shuffle = new Shuffler<ModeIcon>(icons);
			var cadres = transform.Find("cadres");


			for (var i = 0; i < cadres.childCount; i++)
			{
				var cadre = cadres.GetChild(i);
				var image = cadre.Find("Icon").GetComponent<Image>();


				image.sprite = cadre.name == "cadre3BgWin" ? currentMode.icon : shuffle.GetNext().icon;
			}
		}

		private IEnumerator DelayedStop()
		{
			// WaitForSeconds counts scaled time; MetaGameProgression sets timeScale to 1 on
			// enable.
			yield return new WaitForSeconds(idleDuration);
			
			if (!stopping)
			{
				stopping = true;
				Stop();
			}
		}

		public void Stop()
		{
			// Setting stopping keeps the timed stop from playing "End" a second time after a
			// manual stop; clearing spinning keeps later taps from stopping it again.
			stopping = true;
			spinning = false;
			animator.Play("End");
		}

		public void GoToGameScene()
		{
			// Forwards to the MetaGameProgression found in Awake.
			metaGameProgression.GoToGameScene();
		}
	}
}
