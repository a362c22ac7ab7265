/*
 * On Start, shows exactly one of the regular-race and special-race objects depending on whether
 * the current level is special, and logs that flag.
 */
using LevelDesign;
using LevelDesign.SpecialModes;
using UnityEngine;

namespace UI.StartMenu
{
	public class MetaBannerWrapper : MonoBehaviour
	{
		[SerializeField] private GameObject regularRace;
		[SerializeField] private GameObject specialRace;
		private void Start()
		{
			var isSpecialLevel = LevelBuilder.IsSpecialLevel;
			regularRace.SetActive(!isSpecialLevel);
			specialRace.SetActive(isSpecialLevel);
			Debug.Log(string.Format("isSpecialLevel:{0}", isSpecialLevel));
		}

		private void OnValidate()
		{
		}
	}
}
