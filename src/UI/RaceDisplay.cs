/*
 * Replaces the race-count text with "race" when exactly one remains, else "races".
 */
using UnityEngine.UI;

namespace UI
{
	public class RaceDisplay : RaceLeftDisplay
	{
		private void Start()
		{
			Awake();
			var text = GetComponent<Text>();
			text.text = left == 1 ? "race" : "races";
		}
	}
}
