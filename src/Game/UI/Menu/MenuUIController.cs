/*
 * Drives the map screen's menu. Awake wires each button to a handler that creates, initializes and
 * shows a dialog, hides the quests and daily reward buttons for early players, and starts two
 * coroutines. UpdateNotificationsCount polls until Facebook game requests have loaded, then counts
 * request senders for the badge; LoadFriends waits for login and retries fetching friends. The
 * friendsRequestsLoadComplete flag is shared between that coroutine and the mail button path, so
 * fetching repeats only until one fetch succeeds. Update redraws the daily reward countdown every
 * frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game.Base;
using Game.Base.Configs;
using Game.Base.Quests;
using Game.ExternalServices.Facebook;
using Game.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using UI.Menu;

namespace Game.UI.Menu
{
	public class MenuUIController : MonoBehaviour
	{
		[SerializeField]
		private Button settingsButton;
		[SerializeField]
		private Button heartsPlusButton;
		[SerializeField]
		private Button mailButton;
		[SerializeField]
		private Button shopButton;
		[SerializeField]
		private Button locationsButton;
		[SerializeField]
		private Button unlockLevelsButton;
		[SerializeField]
		MapCameraController cameraController;
		[SerializeField]
		private Text notificationsCountText;
		[SerializeField]
		Button dailyRewardButton;
		[SerializeField]
		Text dailyRewardTimerText;
		[SerializeField]
		Text availableQuestsText;
		[SerializeField]
		Button questsDialogButton;
		const string TIMER_STRING = "{0:00}:{1:00}:{2:00}";

		/// <summary>
		/// TempMenu sets this when the start screen is ready; the next Awake fades the start splash
		/// and resets it, so later map loads skip the fade.
		/// </summary>
		public static bool startup = false;
		/// <summary>
		/// Becomes true in the callback of the first error-free FetchGameRequests, whether the
		/// notification coroutine or the mail button started it.
		/// </summary>
		bool friendsRequestsLoadComplete = false;

		void Awake ()
		{
			DOTween.Init ();

			settingsButton.onClick.AddListener (SettingsButtonClicked);
			heartsPlusButton.onClick.AddListener (PlusEnergieButtonClicked);
			mailButton.onClick.AddListener (MailButtonClicked);
			shopButton.onClick.AddListener (ShopButtonClicked);
			locationsButton.onClick.AddListener (LocationsButtonClicked);
			unlockLevelsButton.onClick.AddListener (UnlockLevelsButtonClicked);
			dailyRewardButton.onClick.AddListener (DailyRewardButtonClicked);
			questsDialogButton.onClick.AddListener (QuestsButtonClicked);

			// Players at available level 7 or below get no quests button. Others see a badge with
			// the number of active quests whose current value has reached the completion value,
			// and the badge is shown only when that number is non-zero.
			if (PlayerParams.AvailableLevelNum <= 7) {
				questsDialogButton.gameObject.SetActive (false);
			} else {
				int completedQuests = Array.FindAll (QuestEventsObserver.ActiveQuests, item => item.CurrentValue >= item.CompleteValue).Length;
				if (completedQuests > 0) {
					availableQuestsText.text = completedQuests.ToString ();
					availableQuestsText.transform.parent.gameObject.SetActive (true);
				}
			}
			// The daily reward button appears from available level 7 on.
			if (PlayerParams.AvailableLevelNum <= 6) {
				dailyRewardButton.gameObject.SetActive (false);
			}

			if (startup) {
				Preloader.Instance.FadeStartSplash ();
				startup = false;
			}
			Preloader.Instance.Hide ();

			StartCoroutine (UpdateNotificationsCount ());
			StartCoroutine (LoadFriends ());

			// includeInactive is true, so hidden buttons, such as a quests button deactivated
			// above, also get the click sound as a second listener beside their handler.
			Button[] buttons = gameObject.GetComponentsInChildren<Button> (true);
			for (int i = 0; i < buttons.Length; i++) {
				buttons [i].onClick.AddListener (() => AudioManager.Instance.Notify (AudioManager.SoundEvent.BUTTON_CLICK));
			}
			// Entering the map while tutorial number 11 is active completes its current step.
			if (TutorialMain.Instance.TutorialNumber == 11) {
				TutorialMain.Instance.CompleteStep ();
			}
		}

		void QuestsButtonClicked ()
		{
			QuestsDialog questsDialog = DialogsController.CreateQuestsDialog ();
			QuestsDialogData questsDialogData = new QuestsDialogData ();
			questsDialog.InitializeWithData (questsDialogData);
			questsDialog.Show ();
			// Recounts when the dialog closes, so the badge matches the quests at that moment;
			// unlike Awake, a count of zero hides the badge.
			questsDialog.DialogClosed += () => {
				int completedQuests = Array.FindAll (QuestEventsObserver.ActiveQuests, item => item.CurrentValue >= item.CompleteValue).Length;
				if (completedQuests > 0) {
					availableQuestsText.text = completedQuests.ToString ();
					availableQuestsText.transform.parent.gameObject.SetActive (true);
				} else {
					availableQuestsText.transform.parent.gameObject.SetActive (false);
				}
			};
		}

		void DailyRewardButtonClicked ()
		{
			DailyRewardDialog dailyRewardDialog = DialogsController.CreateDailyRewardDialog ();
			DailyRewardDialogData dailyRewardDialogData = new DailyRewardDialogData ();
			dailyRewardDialog.InitializeWithData (dailyRewardDialogData);
			dailyRewardDialog.Show ();
		}

		void UnlockLevelsButtonClicked ()
		{
			// Raises the available level number to 9999 and reloads the map scene so the map is
			// rebuilt with it.
			PlayerParams.AvailableLevelNum = 9999;
			ScenesNavigator.GoToMapScene ();
		}

		void MenuButtonClicked()
		{
			PlayerParams.FinalLevelLoaded = false;
			ScenesNavigator.GoToMenuScene ();
		}

		void PlusEnergieButtonClicked ()
		{
			AskLivesDialog askLivesDialog = DialogsController.CreateAskLivesDialog ();
			AskLivesDialogData askLivesDialogData = new AskLivesDialogData ();
			askLivesDialog.InitializeWithData (askLivesDialogData);
			askLivesDialog.Show ();
		}

		void SettingsButtonClicked ()
		{
			SettingsDialog settingsDialog = DialogsController.CreateSettingsMapDialog ();
			SettingsDialogData settingsDialogData = new SettingsDialogData (0, 0, playerLoggedToFB: Facebook.Unity.FB.IsLoggedIn, wasFirstAction: false);
			settingsDialog.InitializeWithData (settingsDialogData);
			settingsDialog.Show ();
		}

		void ShopButtonClicked ()
		{
			ShopDialog shopDialog = DialogsController.CreateShopDialog ();
			ShopDialogData shopDialogData = new ShopDialogData (
				featuredPacks: ShopManager.Instance.GetFeaturedBoosterPacks(),
				featuredCoinsPurchases: ShopManager.Instance.GetFeaturedCoinsPacks(),
				boostersPacks: ShopManager.Instance.GetShopBoostersPacks(),
				coinsPacks: ShopManager.Instance.GetCoinsPacks());
			shopDialog.InitializeWithData (shopDialogData);
			shopDialog.Show ();
		}

		void MailButtonClicked ()
		{
			// Players who are logged out get a dialog whose successful-login callback continues
			// into the same fetch path.
			if (Facebook.Unity.FB.IsLoggedIn) {
				FetchFriendsRequestsBeforePostDialog ();
			} else {
				NoConnectionToFBDialog noConnectionToFBDialog = DialogsController.CreateNoConnectionToFBDialog ();
				NoConnectionToFBDialogData noConnectionToFBDialogData = new NoConnectionToFBDialogData (LoginSuccessfull: FetchFriendsRequestsBeforePostDialog);
				noConnectionToFBDialog.InitializeWithData (noConnectionToFBDialogData);
				noConnectionToFBDialog.Show ();
			}
		}

		/// <summary>
		/// Shows a retry dialog if the last request fetch failed. Otherwise it fetches requests if
		/// none have loaded yet, and after that fetch's callback it shows the post dialog even when
		/// the fetch reported an error.
		/// </summary>
		void FetchFriendsRequestsBeforePostDialog()
		{
			if (FacebookManager.RequestsFetchError) {
				DialogsController.ShowNoConnectionDialog (retryCallback: FetchFriendsRequestsBeforePostDialog);
				return;
			}
			if (friendsRequestsLoadComplete == false || FacebookManager.AskLifeRequests == null) {
				FacebookManager.FetchGameRequests (error => {
					if (error == false) {
						friendsRequestsLoadComplete = true;
						OnRequestsLoaded();
					}
					ShowPostDialog();
				});
			} else {
				ShowPostDialog ();
			}
		}

		void ShowPostDialog()
		{
			PostDialog postDialog = DialogsController.CreatePostDialog ();
			PostDialogData postDialogData = new PostDialogData ();
			postDialog.InitializeWithData (postDialogData);
			postDialog.Show ();
		}

		void LocationsButtonClicked ()
		{
			NavigationDialog navigationDialog = DialogsController.CreateNavigationDialog ();
			NavigationDialogData navigationDialogData = new NavigationDialogData ();
			navigationDialog.InitializeWithData (navigationDialogData);
			navigationDialog.Show ();
		}

		IEnumerator LoadFriends ()
		{
			// Polls login every two seconds, then calls FetchFriends each two seconds until
			// InGameFriends is set, so each wait can issue another request.
			while (!Facebook.Unity.FB.IsLoggedIn) {
				yield return new WaitForSeconds (2f);
			}
			while (FacebookManager.InGameFriends == null) {
				FacebookManager.FetchFriends ();
				yield return new WaitForSeconds (2f);
			}
		}

		/// <summary>
		/// Forwards each accept-help request's friend ID to the active paywall, if there is one; it
		/// runs after every successful request fetch.
		/// </summary>
		void OnRequestsLoaded()
		{
			if (Paywall.ActivePaywal != null)
			{
				for (int i = 0; i < FacebookManager.AcceptHelpRequests.Count; i++)
				{
					Paywall.ActivePaywal.AddFriendHelp(FacebookManager.AcceptHelpRequests[i].friendID);
				}
			}
		}

		IEnumerator UpdateNotificationsCount ()
		{
			GameObject notificationsParent = notificationsCountText.transform.parent.gameObject;
			// First phase: every two seconds while the player is logged in, starts a fetch until
			// one succeeds. The loop waits on the timer, not on the callback.
			while (friendsRequestsLoadComplete == false) {
				if (Facebook.Unity.FB.IsLoggedIn) {
					FacebookManager.FetchGameRequests (error => {
						if (error == false) {
							friendsRequestsLoadComplete = true;
							OnRequestsLoaded();
						}
					});
				}
				yield return new WaitForSeconds (2f);
			}
			// Second phase, once a second: counts distinct friend IDs inside each of the three
			// request lists and adds the three results, so a friend found in two lists counts
			// twice. For example, two ask-life requests plus one accept-life request from the same
			// friend gives 2.
			while (true) {
				if (FacebookManager.AskLifeRequests != null) {
					int requestsCount = 0;
					List<FriendRequestData> requests = new List<FriendRequestData> ();
					for (int i = 0; i < FacebookManager.AskLifeRequests.Count; i++) {
						FriendRequestData request = FacebookManager.AskLifeRequests [i];
						if (requests.Exists (item => item.friendID == request.friendID) == false) {
							requests.Add (request);
							requestsCount++;
						}
					}
					requests.Clear ();
					for (int i = 0; i < FacebookManager.AskForBlockageHelpRequests.Count; i++) {
						FriendRequestData request = FacebookManager.AskForBlockageHelpRequests [i];
						if (requests.Exists (item => item.friendID == request.friendID) == false) {
							requests.Add (request);
							requestsCount++;
						}
					}
					requests.Clear ();
					for (int i = 0; i < FacebookManager.AcceptLifeRequests.Count; i++) {
						FriendRequestData request = FacebookManager.AcceptLifeRequests [i];
						if (requests.Exists (item => item.friendID == request.friendID) == false) {
							requests.Add (request);
							requestsCount++;
						}
					}
					if (requestsCount > 0) {
						notificationsParent.SetActive (true);
						notificationsCountText.text = requestsCount.ToString ();
					} else {
						notificationsParent.SetActive (false);
						// At zero the badge is hidden and the coroutine ends, so new requests
						// don't show until Awake runs again.
						break;
					}
				}
				yield return new WaitForSeconds (1f);
			}
		}

		void Update ()
		{
			// The next reward time is midnight after the date of the last reward; for example, a
			// reward at 15:30 with the clock now at 20:00 shows 04:00:00.
			DateTime lastRewardDateWithoutTime = PlayerParams.LastDailyRewardReceiveTime.Date;
			DateTime nextDateWithoutTime = lastRewardDateWithoutTime.AddDays (1);
			if (nextDateWithoutTime > DateTime.Now) {
				TimeSpan difference = nextDateWithoutTime - DateTime.Now;
				dailyRewardTimerText.text = string.Format (TIMER_STRING, difference.Hours, difference.Minutes, difference.Seconds);
			} else {
				// Once that midnight has passed, the timer shows 00:00:00.
				dailyRewardTimerText.text = string.Format (TIMER_STRING, 0f, 0f, 0f);
			}
		}
			
	}
}
