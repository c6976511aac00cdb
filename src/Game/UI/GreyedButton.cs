/*
 * Makes a button's child images grey when it is disabled. SetDisabled switches interactable and,
 * if the serialized flag is set, gives every child Image a grayscale material or clears it. It
 * also turns off Outline effects that sit on Text objects.
 */
namespace Game.UI {
	using UnityEngine;
	using UnityEngine.UI;

	public class GreyedButton : Button {
		[SerializeField]
		private bool grayscaleWhenDisabled;

		/// <summary>
		/// Filled on the first SetDisabled call that does the grayscale work, then reused, so
		/// children added later are not affected.
		/// </summary>
		protected Image[] childrenImages;
		protected Outline[] childrenOutline;

		public void SetDisabled(bool disabled) {
			interactable = !disabled;

			if (grayscaleWhenDisabled) {
				// Stays null when re-enabling, so assigning it clears the grayscale material from
				// each image.
				Material disabledMaterial = null;

				if (!interactable) {
					disabledMaterial = Resources.Load<Material>("Materials/SpritesGrayscale");
				}

				if (childrenImages == null) {
					childrenImages = GetComponentsInChildren<Image>();
				}

				for (int i = 0; i < childrenImages.Length; i++) {
					childrenImages[i].material = disabledMaterial;
				}

				if (childrenOutline == null) {
					childrenOutline = GetComponentsInChildren<Outline>();
				}

				for (int i = 0; i < childrenOutline.Length; i++) {
					// Only outlines on Text objects are toggled; outlines on other objects keep
					// their state.
					if (childrenOutline[i].GetComponent<Text>() != null) {
						childrenOutline[i].enabled = interactable;
					}
				}
			}
		}
	}
}
