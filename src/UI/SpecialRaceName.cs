/*
 * Sets the required Text to the display name mapped to the current special level on Awake.
 */
using LevelDesign;
using LevelDesign.SpecialModes;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	[RequireComponent(typeof(Text))]
	public class SpecialRaceName : MonoBehaviour
	{
		private void Awake()
		{
			var text = GetComponent<Text>();
			text.text = ModesUtils.NameMap[LevelBuilder.CurrentSpecialLevel];
		}
	}
}
