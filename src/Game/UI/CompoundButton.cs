/*
 * Extends GreyedButton so that a press tints every child Image and Text with the pressed colour
 * and a release restores the normal colour. The button's own Image is left out of the tinting.
 * Component lists are looked up lazily on first use and then cached.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI
{
    public class CompoundButton : GreyedButton
    {
		private Image thisImage;
		private Text[] childrenTexts;

        public override void OnPointerDown (PointerEventData eventData)
        {
			base.OnPointerDown(eventData);

	        if (interactable) {
	            // The cache is filled on the first press; thisImage is only looked up here.
	            if (childrenImages == null) {
	                thisImage = GetComponent<Image>();
	                childrenImages = GetComponentsInChildren<Image>();
	            }
	            if (childrenTexts == null) {
	                childrenTexts = GetComponentsInChildren<Text>();
	            }

	            for (int i = 0; i < childrenImages.Length; i++) {
	                // GetComponentsInChildren also returns the Image on this object, so this check
	                // stops the button's own image from being recoloured.
	                if (thisImage == childrenImages[i]) {
	                    continue;
	                }

	                childrenImages[i].color = colors.pressedColor;
	            }

	            for (int i = 0; i < childrenTexts.Length; i++) {
	                childrenTexts[i].color = colors.pressedColor;
	            }
	        }
        }

		public override void OnPointerUp (PointerEventData eventData)
		{
			base.OnPointerUp(eventData);
			if (interactable)
			{
				SetNormalColor();
			}
		}

		/// <summary>
		/// Fills the caches itself if they are empty, then applies normalColor to the same set of
		/// children that OnPointerDown tints.
		/// </summary>
		void SetNormalColor()
		{
			if(childrenImages == null)
			{
				childrenImages = GetComponentsInChildren<Image>();
			}
			if(childrenTexts == null)
			{
				childrenTexts = GetComponentsInChildren<Text>();
			}
			
			for(int i = 0; i < childrenImages.Length; i++)
			{
				if(thisImage == childrenImages[i])
				{
					continue;
				}
				
				childrenImages[i].color = colors.normalColor;
			}
			
			for(int i = 0; i < childrenTexts.Length; i++)
			{
				childrenTexts[i].color = colors.normalColor;
			}
		}
	}
}
