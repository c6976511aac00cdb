/*
 * Shows the blocker between map locations. On Start it fills friend icons from the active
 * paywall's help list and subscribes to new help. A click opens the paywall dialog, or moves to
 * the next location once SetCleared has run. HelpFriends indexes into friendsIcons, so the icon
 * array needs at least as many entries as there are helping friends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Game.Base;
using UI.Menu;
using UnityEngine.EventSystems;
using Game.Base.Configs;
using Assets.Scripts.Game.UI.Dialogs;
using Game.Analytics;
using Game.UI.Dialogs;

namespace Game.UI.Menu
{
	public class PaywallMapItem : MonoBehaviour, IPointerClickHandler
	{
		[SerializeField]
		FacebookUserIcon[] friendsIcons;
		[SerializeField]
		GameObject nextLocationImage;
		[SerializeField]
		GameObject blockerImage;
		[SerializeField]
		LOCATION_TYPE nextLocation;

		bool cleared = false;

		void Start ()
		{
			if (Paywall.ActivePaywal != null) {
				for (int i = 0; i < Paywall.ActivePaywal.HelpFriends.Length; i++) {
					friendsIcons [i].SetDefaultPicture ();
					friendsIcons [i].SetUserID (Paywall.ActivePaywal.HelpFriends [i]);
				}
				Paywall.ActivePaywal.HelpFromFriendReceived += HelpFromFriendReceived;
			}
		}

		public void SetCleared()
		{
			blockerImage.SetActive (false);
			nextLocationImage.SetActive (true);
			cleared = true;
		}

		public void OnPointerClick (PointerEventData eventData)
		{
			// If the item isn't cleared and there is no active paywall, a click does nothing.
			if (cleared == false) {
				if (Paywall.ActivePaywal != null) {
					PaywallDialog paywallDialog = DialogsController.CreatePaywallDialog ();
					PaywallDialogData paywallDialogData = new PaywallDialogData ();
					paywallDialog.InitializeWithData (paywallDialogData);
					paywallDialog.Show ();
				}
			} else {
				// When the available level is above 120 and the current map is the location that
				// holds level 120, the all-levels-complete dialog replaces navigation.
				if (PlayerParams.AvailableLevelNum > 120 && MapLoader.LastLoadedLocation == MapLoader.GetLocationForLevel(120)) {
					AllLevelsCompleteDialog allLevelsCompleteDialog = DialogsController.CreateAllLevelsCompleteDialog ();
					AllLevelsCompleteDialogDialogData allLevelsCompleteDialogData = new AllLevelsCompleteDialogDialogData ();
					allLevelsCompleteDialog.InitializeWithData (allLevelsCompleteDialogData);
					allLevelsCompleteDialog.Show ();
				} else {
					ScenesNavigator.GoToMapScene (nextLocation);
				}
			}
		}

		void HelpFromFriendReceived ()
		{
			// Only icons that haven't loaded get their user ID set again, so pictures already
			// loaded are left as they are.
			for (int i = 0; i < Paywall.ActivePaywal.HelpFriends.Length; i++) {
				if (friendsIcons [i].IconLoaded) {
					continue;
				}
				friendsIcons [i].SetUserID (Paywall.ActivePaywal.HelpFriends [i]);
			}
		}
	}
}
