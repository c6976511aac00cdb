/*
 * A button that also tints its child images and texts while pressed. It multiplies their colours
 * by the pressed colour on pointer down and divides by it on pointer up. Components are fetched on
 * first use and cached.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class CoinsPackButton : Button
    {
        private Image thisImage;
        private Image[] childrenImages;
        private Text[] childrenTexts;

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            // GetComponentsInChildren also returns this object's own Image, so that Image is
            // stored here and skipped in the loops below.
            if (this.childrenImages == null)
            {
                this.thisImage = this.GetComponent<Image>();
                this.childrenImages = this.GetComponentsInChildren<Image>();
            }

            if (this.childrenTexts == null)
                this.childrenTexts = this.GetComponentsInChildren<Text>();

            for (int i = 0; i < this.childrenImages.Length; i++)
            {
                if (this.thisImage == this.childrenImages[i])
                    continue;

                // For example, a pressedColor red of 0.8 turns a child red of 1.0 into 0.8, and
                // SetNormalColor later divides by 0.8 to get back to 1.0.
                this.childrenImages[i].color = this.childrenImages[i].color * this.colors.pressedColor;
            }

            for (int i = 0; i < this.childrenTexts.Length; i++)
            {
                this.childrenTexts[i].color = this.childrenTexts[i].color * this.colors.pressedColor;
            }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            SetNormalColor();
        }

        /// <summary>
        /// Undoes the pressed tint by dividing each channel by the pressed colour. It restores the
        /// original colours only after a matching OnPointerDown.
        /// </summary>
        void SetNormalColor()
        {
            if (this.childrenImages == null)
                this.childrenImages = this.GetComponentsInChildren<Image>();

            if (this.childrenTexts == null)
                this.childrenTexts = this.GetComponentsInChildren<Text>();

            for (int i = 0; i < this.childrenImages.Length; i++)
            {
                if (this.thisImage == this.childrenImages[i])
                    continue;

                UnityEngine.Color c = this.childrenImages[i].color;

                this.childrenImages[i].color = new UnityEngine.Color(c.r / this.colors.pressedColor.r,
                                                                     c.g / this.colors.pressedColor.g,
                                                                     c.b / this.colors.pressedColor.b,
                                                                     c.a / this.colors.pressedColor.a);
            }

            for (int i = 0; i < this.childrenTexts.Length; i++)
            {
                UnityEngine.Color c = this.childrenTexts[i].color;

                this.childrenTexts[i].color = new UnityEngine.Color(c.r / this.colors.pressedColor.r,
                                                                    c.g / this.colors.pressedColor.g,
                                                                    c.b / this.colors.pressedColor.b,
                                                                    c.a / this.colors.pressedColor.a);
            }
        }
    }
}
