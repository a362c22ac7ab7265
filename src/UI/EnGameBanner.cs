/*
 * Shows the banner sprite paired with the current special level by overriding the required Image's
 * sprite on Awake.
 */
using System.Collections.Generic;
using LevelDesign;
using LevelDesign.SpecialModes;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	[RequireComponent(typeof(Image))]
	public class EnGameBanner : MonoBehaviour
	{
		[SerializeField] private List<BannerImage> bannerImages;

		private void Awake()
		{
			var img = GetComponent<Image>();
			// If no entry matches the current mode, Find returns null and reading sprite throws.
			img.overrideSprite = bannerImages.Find(i => i.mode == LevelBuilder.CurrentSpecialLevel).sprite;
		}

		[System.Serializable]
		public class BannerImage
		{
			public Sprite sprite;
			public Mode mode;
		}
	}
}
