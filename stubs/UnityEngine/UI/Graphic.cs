// Stand-in for the Unity engine's UI graphics (UnityEngine.UI): Graphic, Text, Image, RawImage and the Shadow
// effect; they keep their values and draw nothing.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        LowerLeft, LowerCenter, LowerRight
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public TextAnchor alignment;
    }

    public class Image : MaskableGraphic
    {
        Sprite overrideSprite_;
        float fillAmount_ = 1;

        public Sprite sprite;
        public bool preserveAspect;

        /// <summary>Shown in place of <see cref="sprite"/> while set.</summary>
        public Sprite overrideSprite
        {
            get => overrideSprite_ != null ? overrideSprite_ : sprite;
            set => overrideSprite_ = value;
        }

        public float fillAmount
        {
            get => fillAmount_;
            set => fillAmount_ = Mathf.Clamp01(value);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
    }
}
