/*
 * Shows the first level of the current block of four plus offset; for example, index 6 gives
 * intervalStart 4, so offset 1 shows 5.
 */
using LevelDesign;
using UnityEngine;
using UnityEngine.UI;

namespace UI.StartMenu
{
	public class CurrentRaceDisplay : MonoBehaviour
	{
		[SerializeField] protected int offset;
		[SerializeField] protected string prefix;
		[SerializeField] protected string suffix;

		protected int intervalStart;

		protected void Awake()
		{
			intervalStart = Mathf.FloorToInt(LevelBuilder.CurrentLevelIndex / 4f) * 4;
			GetComponent<Text>().text = string.Format("{0}{1}{2}",prefix, intervalStart + offset, suffix);
		}
	}
}
