// Stand-in for the Unity engine's UI graphics (UnityEngine.UI): Graphic, MaskableGraphic, Image, RawImage and Text
// keep the colour, material, sprite/texture, fill and text the game sets; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public Text() { color = new Color(0.196078435f, 0.196078435f, 0.196078435f, 1f); }

        public virtual string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }
}
