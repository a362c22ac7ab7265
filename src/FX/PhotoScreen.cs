/*
 * Shows a received screenshot. On each "screenshot" event it puts the texture in the child
 * RawImage, sizes that image to its parent's width at the texture's aspect ratio, and restarts the
 * "show" animation from its first frame.
 */
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;
using UnityEngine.UI;

namespace FX
{
    public class PhotoScreen : MonoBehaviour
    {
        [SerializeField] private Image photoImage;
        
        void Awake()
        {
            EventListenerCenter.Default.SubscribeUntilDestroy<RenderTexture>("screenshot", this.gameObject,
                this.OnScreenShotReceived);
        }

        void OnScreenShotReceived(RenderTexture tex)
        {
            // The true argument finds the RawImage even while it is inactive.
            var image = GetComponentInChildren<RawImage>(true);
            var parentWidth = image.transform.parent.GetComponent<RectTransform>().sizeDelta.x;
            var rectTransform = (RectTransform) image.transform;
            
            var aspectRatio = (float) tex.width / tex.height;
            // A 1920x1080 texture in a parent 600 wide gives a 600 by 337.5 image.
            rectTransform.sizeDelta= new Vector2(parentWidth, parentWidth / aspectRatio);

            image.texture = tex;
            
            var animator = GetComponent<Animator>();
            animator.Play("show", 0, 0);
        }
    }
}
