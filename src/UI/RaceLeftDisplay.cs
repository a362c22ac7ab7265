/*
 * Shows how many races remain before the next special level, and hides itself when that count plus
 * offset is zero.
 */
using LevelDesign;
using LevelDesign.SpecialModes;
using UI.StartMenu;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class RaceLeftDisplay : CurrentRaceDisplay
	{
		protected int left;

		public void Awake()
		{
			base.Awake();


			var nextSpecialLevel = intervalStart + LevelBuilder.SpecialLevelInterval;
			// With an interval of 4, index 6 and offset 1, intervalStart is 4 and next is 8, so
			// left is 1.
			left = nextSpecialLevel - (LevelBuilder.CurrentLevelIndex + offset);
			if (left + offset == 0)
			{
				gameObject.SetActive(false);
			}

			GetComponent<Text>().text = string.Format("{0}{1}{2}", prefix, left, suffix);
		}
	}
}
