/*
 * Banner version of the cross-promotion element. After the base class fetches a promotion, it
 * loads that promotion's media sprite and shows it. On success it enables the Image and Button,
 * sets the sprite, wires the click and resizes the element. On failure it only logs. IsLoading is
 * cleared on both paths.
 */
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPromotionBanner : CrossPromotionBehaviour
    {
        public CrossPromotionBanner()
        {
        }

        protected override void DisplayAds(CrossPromotionModel promotion)
        {
            promotion.PromotionMedia.GetSprite()
                .ThenInMainThread(sprite =>
                {
                    Image.enabled = true;
                    Button.enabled = true;
                    Image.sprite = sprite;
                    Button.onClick.AddListener(OnClickAds);
                    // ResizeElement reads the promotion the base class stored before it called
                    // DisplayAds.
                    ResizeElement(GetComponent<RectTransform>());
                    IsLoading = false;
                })
                .CatchInMainThread(err =>
                {
                    ShellLog.LogWarning(ShellLog.LogSource.CrossPromotion, err);
                    IsLoading = false;
                });
        }
    }
}
