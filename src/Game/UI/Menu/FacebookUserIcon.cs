/*
 * Shows a Facebook profile picture on either a SpriteRenderer or a UI Image, with the
 * SpriteRenderer taking priority when both are set. SetCurrentUser waits each frame until
 * FB.IsLoggedIn, then loads the logged-in user's picture. SetUserID loads any user's picture.
 * IconLoaded becomes true once a fetched picture has been applied.
 */
namespace Game.UI.Menu {
	using ExternalServices.Facebook;
	using Facebook.Unity;
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;

	public class FacebookUserIcon : MonoBehaviour {
		[SerializeField]
		private SpriteRenderer spriteIcon;
		[SerializeField]
		private Image imageIcon;
		[SerializeField]
		private Sprite defaultPicture;

		public bool IconLoaded { get; private set; }

		public void SetCurrentUser() {
			StartCoroutine(WaitForFBLogin());
		}

		public void SetDefaultPicture() {
			if (spriteIcon != null) {
				spriteIcon.sprite = defaultPicture;
			}
			else if (imageIcon != null) {
				imageIcon.sprite = defaultPicture;
			}
		}

		public void SetUserID(string userID) {
			// When not logged in, nothing is fetched and the current sprite stays.
			if (FB.IsLoggedIn) {
				FacebookManager.FetchProfilePicture(
				userID
				, (picture) => {
					Sprite s = spriteIcon != null ? spriteIcon.sprite : imageIcon.sprite;
					// Picks pixels-per-unit so the new sprite is as many units tall as the current
					// sprite has pixels. For example, a 200 px picture replacing a 100 px sprite
					// gets ppu 2, making it 100 units tall.
					float ppu = (float)picture.height / s.rect.height;

					Sprite userPicture = Sprite.Create(picture, new Rect(0, 0, picture.width, picture.height), new Vector2(0.5f, 0.5f), ppu);
					if (spriteIcon != null) {
						spriteIcon.sprite = userPicture;
					}
					else {
						imageIcon.sprite = userPicture;
					}
					IconLoaded = true;
				});
			}
		}

		private IEnumerator WaitForFBLogin() {
			while (!FB.IsLoggedIn) {
				// Yielding a non-null value resumes the loop on the next frame, so login is
				// checked once per frame.
				yield return true;
			}

			SetUserID(FacebookManager.UserID);
		}
	}
}
