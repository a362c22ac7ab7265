/*
 * Pop-up variant of the cross-promotion view: the panel and close button stay hidden while
 * loading, and once the sprite arrives on the main thread the image, button, panel and close
 * button are shown, the sprite applied, the click handler attached and the element resized. A
 * failed sprite load is only logged.
 */
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPromotionPopUp : CrossPromotionBehaviour
    {
        [SerializeField] private GameObject Panel;
        [SerializeField] private GameObject CrossButton;

        protected override void BeforeLoading()
        {
	        Panel.SetActive(false);
	        CrossButton.SetActive(false);
        }

        protected override void DisplayAds(CrossPromotionModel promotion)
        {
            promotion.PromotionMedia.GetSprite()
                .ThenInMainThread((sprite) =>
                {
		            Image.enabled  = true;
		            Button.enabled = true;
		            Panel.SetActive(true);
					CrossButton.SetActive(true);

		            Image.sprite = sprite;
		            Button.onClick.AddListener(OnClickAds);
		            ResizeElement(GetComponent<RectTransform>());
				})
                .CatchInMainThread(err =>
                {
                    ShellLog.LogError(ShellLog.LogSource.CrossPromotion, err);
                });
        }
    }
}
