/*
 * Shows a speech bubble for either the tutorial character or the evil character, and remembers
 * which one spoke last so it is hidden before the next message appears. Showing a message turns on
 * the character image and the text's parent object, then writes the text. The tutorial character
 * can be mirrored horizontally. The evil character shows exactly one of three emotion objects.
 * HideMessage relies on a show call having set the active references first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Base.TutorialComponents
{
	public class TutorialMessageComponent : MonoBehaviour
	{
		[SerializeField]
		private RectTransform tutorialCharImage;
		[SerializeField]
		private Text tutorialCharMessageText;
		[SerializeField]
		private RectTransform evilCharImage;
		[SerializeField]
		private Text evilCharMessageText;
		[SerializeField]
		private GameObject evilEmotion;
		[SerializeField]
		private GameObject funEmotion;
		[SerializeField]
		private GameObject stunnedEmotion;
		[SerializeField]
		private GameObject tutorialCharTriangle;
		[SerializeField]
		private GameObject evilCharTriangle;

		/// <summary>
		/// Looked up lazily on the first ShowMessage call by finding the scene object named
		/// UICamera.
		/// </summary>
		private Camera uiCamera;

		/// <summary>
		/// The image and text of the character shown last; both stay null until the first show
		/// call.
		/// </summary>
		private RectTransform activeCharImage;
		private Text activeCharText;

		public void ShowMessage (string message, bool flip = false, bool showTriangle = true)
		{
			if (uiCamera == null) {
				uiCamera = GameObject.Find ("UICamera").GetComponent<Camera> ();
			}
			// Hides whichever character spoke before, which may be either the tutorial or the evil
			// character.
			if (activeCharImage != null) {
				HideMessage ();
			}
			activeCharImage = tutorialCharImage;
			activeCharText = tutorialCharMessageText;
			ShowActiveCharMessage (message);

			// A negative x scale mirrors both image and text; the else branch resets the scale to
			// one, so an earlier flip does not carry over to the next message.
			if (flip) {
				tutorialCharImage.transform.localScale = new Vector3 (-1, 1, 1);
				tutorialCharMessageText.transform.localScale = new Vector3 (-1, 1, 1);
			} else {
				tutorialCharImage.transform.localScale = Vector3.one;
				tutorialCharMessageText.transform.localScale = Vector3.one;
			}
			tutorialCharTriangle.SetActive (showTriangle);
		}

		public void ShowEvilCharMessage (string message, EvilCharEmotion emotion, bool showTriangle = true)
		{
			if (activeCharImage != null) {
				HideMessage ();
			}
			activeCharImage = evilCharImage;
			activeCharText = evilCharMessageText;
			// Each emotion object is compared against the enum, so exactly one of the three ends
			// up active.
			funEmotion.SetActive (emotion == EvilCharEmotion.FUN);
			evilEmotion.SetActive (emotion == EvilCharEmotion.EVIL);
			stunnedEmotion.SetActive (emotion == EvilCharEmotion.STUNNED);
			ShowActiveCharMessage (message);
			evilCharTriangle.SetActive (showTriangle);
		}

		/// <summary>
		/// Must follow ShowMessage or ShowEvilCharMessage, because it uses the active references
		/// they set; it leaves those references in place.
		/// </summary>
		public void HideMessage ()
		{
			activeCharText.transform.parent.gameObject.SetActive (false);
			activeCharImage.gameObject.SetActive (false);
		}

		/// <summary>
		/// Only turns the tutorial image and its bubble back on; it does not change the text or the
		/// active references.
		/// </summary>
		public void SetTutorialCharActiveIfNeeded ()
		{
			if (!tutorialCharImage.gameObject.activeSelf) {
				tutorialCharImage.gameObject.SetActive (true);
				tutorialCharMessageText.transform.parent.gameObject.SetActive (true);
			}
		}

		/// <summary>
		/// Turns off only the image; the text bubble keeps its current state.
		/// </summary>
		public void DisableTutorialCharacter ()
		{
			tutorialCharImage.gameObject.SetActive (false);
		}

		private void ShowActiveCharMessage (string message)
		{
			activeCharImage.gameObject.SetActive (true);
			// The Text's parent is treated as the bubble container and is switched on together
			// with the image.
			activeCharText.transform.parent.gameObject.SetActive (true);
			activeCharText.text = message;
		}

		public enum EvilCharEmotion
		{
			FUN,
			EVIL,
			STUNNED
		}
	}
}
