/*
 * Feature-image variant of the cross-promotion view: the feature field is hidden before loading
 * and on a failed promotion, and is shown with the sprite, preserved aspect and click handler once
 * the sprite loads on the main thread.
 */
using AlreNor.Libs.JSON;
using AlreNor.Tools.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
	public class HUBFeatureImage : CrossPromotionBehaviour
	{
		[SerializeField] private GameObject FeatureField;

		protected override void FailedPromotion()
		{
			FeatureField.SetActive(false);
		}

		protected override void BeforeLoading()
		{
			base.BeforeLoading();
			FeatureField.SetActive(false);

		}

		protected override void DisplayAds(CrossPromotionModel promotion)
		{
			promotion.PromotionMedia.GetSprite()
			         .ThenInMainThread((sprite) =>
			         {
				         // Skips the update when the component was destroyed while the sprite
				         // loaded.
				         if (!this) return;
					     FeatureField.SetActive(true);

					     Image.sprite = sprite;
				         Image.preserveAspect = true;
				         Image.enabled = true;
				         Button.enabled = true;

				         IsLoading = false;
				         Button.onClick.AddListener(this.OnClickAds);
			         });
		}
	}
}
