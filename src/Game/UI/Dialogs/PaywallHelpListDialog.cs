/*
 * Lets the player pick in-game friends and send them either a life request or a paywall-help
 * request, chosen by the data's askForPaywallHelp flag. When shown with no list built, it starts a
 * friends fetch and a coroutine that polls until the list arrives, then clones the template row
 * for each friend not in excludeIDs. A check-all toggle and the row checkboxes keep each other in
 * step. The send button collects the checked IDs, and the result handler sends analytics and
 * closes on success or offers a retry. Hiding stops the coroutine and destroys the rows, so the
 * next show rebuilds them.
 */
using Game.Analytics;
using Game.ExternalServices.Facebook;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
	public class PaywallHelpListDialog : DialogBase<PaywallHelpListDialogData>, IAnalyticsEventSender
	{
		[SerializeField]
		private CanvasRenderer scrollListParent;

		[SerializeField]
		private Toggle checkAllToggle;

		[SerializeField]
		private Image tab1Image;

		[SerializeField]
		private Image tab2Image;

		[SerializeField]
		private Color activeTextColor;

		[SerializeField]
		private Color activeTextOutlineColor;

		[SerializeField]
		private Color inactiveTextColor;

		[SerializeField]
		private Color inactiveTextOutlineColor;

		[SerializeField]
		private Text inGameFriendsText;

		/// <summary>
		/// Template row: it stays hidden, and each friend row is cloned from it into the same
		/// parent.
		/// </summary>
		[SerializeField]
		private HelpListButton firstHelpButton;

		[SerializeField]
		private Button sendRequestsButton;

		[SerializeField]
		private Text askLifeCaption;

		[SerializeField]
		private Text paywallHelpCaption;

		[SerializeField]
		private Text noFriendsText;

		private PaywallHelpListDialogData dialogData;

		private bool tab1Active;

		/// <summary>
		/// Null until the list is built, and null again after hiding; OnShown uses null to decide
		/// whether to fetch. Once built, it holds only non-null rows.
		/// </summary>
		private HelpListButton[] helpButtons;

		/// <summary>
		/// Held so OnDialogHidden can stop a fetch that is still polling; the retry path replaces
		/// it with the new coroutine.
		/// </summary>
		private Coroutine waitForFriendsCoroutine;

		/// <summary>
		/// Loaded from Resources the first time an empty friend list is shown, then reused.
		/// </summary>
		private Material grayscaleMaterial;

		/// <summary>
		/// Recipient count of the last send, kept for the LIFE_REQUESTED event because the result
		/// callback does not carry it.
		/// </summary>
		private int lastRequestRecepientsNum;

		#region IAnalyticsEventSender

		private System.Collections.Generic.List<IAnalyticsObserver> analyticsObservers = new System.Collections.Generic.List<IAnalyticsObserver>();

		#endregion


		public override void InitializeWithData(PaywallHelpListDialogData dialogData)
		{
			base.InitializeWithData(dialogData);
			this.dialogData = dialogData;

			// On first show or after hiding there are no rows yet, so the template is hidden until
			// the fetch fills the list.
			if (helpButtons == null)
			{
				firstHelpButton.gameObject.SetActive(false);
			}

			// Exactly one caption is visible: the paywall-help caption when askForPaywallHelp is
			// true, otherwise the ask-life caption.
			paywallHelpCaption.gameObject.SetActive(dialogData.askForPaywallHelp);
			askLifeCaption.gameObject.SetActive(!dialogData.askForPaywallHelp);
		}

		protected override void FirstInitialize()
		{
			base.FirstInitialize();
			// Runs once, so registration and listeners are not added again on later shows.
			ObserversRegisterer.RegisterAnalyticsEventSenders(this);
			checkAllToggle.onValueChanged.AddListener(CheckAllToggleValueChanged);
			sendRequestsButton.onClick.AddListener(OnSendRequestsButtonclicked);
		}

		private System.Collections.IEnumerator WaitForFriendsFetch()
		{
			firstHelpButton.gameObject.SetActive(false);
			// Polls once per second while the friends list is still null; the fetch itself was
			// started by the caller.
			while (FacebookManager.InGameFriends == null)
			{
				// On a fetch error the user can retry, which starts a fresh fetch and a new
				// coroutine, or cancel, which closes the dialog as not accepted; this coroutine
				// ends either way.
				if (FacebookManager.FriendsFetchError)
				{
					DialogsController.ShowNoConnectionDialog(() => 
					{
						FacebookManager.FetchFriends();
						waitForFriendsCoroutine = StartCoroutine(WaitForFriendsFetch());
					},
					() =>
					{
						Close(false);
					});
					yield break;
				}

				yield return new WaitForSeconds(1f);
			}
			firstHelpButton.gameObject.SetActive(true);

			var inGameFriends = FacebookManager.InGameFriends;

			// Sized for every friend so indexes match inGameFriends; slots of excluded friends
			// stay null and are dropped further down.
			helpButtons = new HelpListButton[inGameFriends.Count];

			if (inGameFriends.Count > 0)
			{
				noFriendsText.gameObject.SetActive(false);

				// Undo the greyed-out state an earlier empty list may have left: a null material
				// returns the default UI material, and the outline and button come back.
				sendRequestsButton.targetGraphic.material = null;
				sendRequestsButton.GetComponentInChildren<Outline>().enabled = true;
				sendRequestsButton.enabled = true;
				sendRequestsButton.gameObject.SetActive(true);
				checkAllToggle.gameObject.SetActive(true);


				for (int i = 0; i < inGameFriends.Count; i++)
				{
					// Исключенных не создаем
					if (System.Array.Exists(dialogData.excludeIDs, (string item) => { return item == inGameFriends[i].id; }))
					{
						continue;
					}

					if (helpButtons[i] == null)
					{
						helpButtons[i] = Instantiate<HelpListButton>(firstHelpButton);
						helpButtons[i].GetComponent<RectTransform>().SetParent(firstHelpButton.transform.parent);
					}
					var friendData = inGameFriends[i];
					helpButtons[i].Init(friendData.name, friendData.id);
					// Each row reports its checkbox changes so the check-all toggle can follow
					// them.
					helpButtons[i].valueChanged += OnItemSelected;
				}

			}
			else
			{
				// No friends: show the empty message, and hide and grey out the send button and
				// the check-all toggle.
				firstHelpButton.gameObject.SetActive(false);
				noFriendsText.gameObject.SetActive(true);

				sendRequestsButton.gameObject.SetActive(false);

				if (grayscaleMaterial == null)
				{
					grayscaleMaterial = Resources.Load<Material>("Materials/SpritesGrayscale");
				}

				sendRequestsButton.targetGraphic.material = grayscaleMaterial;
				sendRequestsButton.GetComponentInChildren<Outline>().enabled = false;
				sendRequestsButton.enabled = false;
				checkAllToggle.gameObject.SetActive(false);
			}

			// Compact out the excluded slots so later loops can use every element directly.
			// Example: four friends with one excluded leave three rows.
			helpButtons = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(helpButtons, item => item != null));
			checkAllToggle.isOn = true;

			// The template was shown only to clone from, so it is hidden again.
			firstHelpButton.gameObject.SetActive(false);
		}

		private void OnItemSelected(bool value)
		{
			for (int i = 0; i < helpButtons.Length; i++)
			{
				if (!helpButtons[i].Checked)
				{
					// Listeners are removed so that turning the toggle off does not call
					// CheckAllToggleValueChanged and uncheck every row; the listener is added back
					// right after.
					checkAllToggle.onValueChanged.RemoveAllListeners();
					checkAllToggle.isOn = false;
					checkAllToggle.onValueChanged.AddListener(CheckAllToggleValueChanged);
					return;
				}
			}

			checkAllToggle.isOn = true;
		}

		private void CheckAllToggleValueChanged(bool value)
		{
			// Null before the list is built or after hiding, when there are no rows to change.
			if (helpButtons != null)
			{
				for (int i = 0; i < helpButtons.Length; i++)
				{
					helpButtons[i].Checked = value;
				}
			}
		}

		protected override void OnDialogHidden(bool accepted)
		{
			base.OnDialogHidden(accepted);
			
			// Stop a fetch that is still polling so it cannot build rows for a hidden dialog.
			if (waitForFriendsCoroutine != null)
			{
				StopCoroutine(waitForFriendsCoroutine);
			}
			
			waitForFriendsCoroutine = null;

			if (helpButtons != null)
			{
				for (int i = 0; i < helpButtons.Length; i++)
				{
					// Rows are destroyed and the array is nulled, so the next OnShown fetches
					// friends and builds the list again.
					Destroy(helpButtons[i].gameObject);
				}
			}

			helpButtons = null;
		}

		protected override void OnShown()
		{
			base.OnShown();
			if (helpButtons == null)
			{
				FacebookManager.FetchFriends();
				waitForFriendsCoroutine = StartCoroutine(WaitForFriendsFetch());
			}
			else
			{
				// A Toggle fires onValueChanged only on a change, so switching it off and then on
				// leaves every row checked even if the toggle was already on.
				checkAllToggle.isOn = false;
				checkAllToggle.isOn = true;
			}
		}

		protected override void Reset()
		{
			base.Reset();
			// Same off-then-on step as OnShown, so every existing row is checked again.
			checkAllToggle.isOn = false;
			checkAllToggle.isOn = true;
		}

		private void OnSendRequestsButtonclicked()
		{
			TrySendRequests();
		}

		private void TrySendRequests()
		{
			// Nothing is sent without rows or without at least one checked row.
			if (helpButtons != null && helpButtons.Length > 0)
			{
				System.Collections.Generic.List<string> usersIDs = new System.Collections.Generic.List<string>();

				for (int i = 0; i < helpButtons.Length; i++)
				{
					if (helpButtons[i].Checked)
					{
						usersIDs.Add(helpButtons[i].UserID);
					}
				}

				if (usersIDs.Count > 0)
				{
					lastRequestRecepientsNum = usersIDs.Count;
					if (!dialogData.askForPaywallHelp)
					{
						FacebookManager.MakeAskLifeRequest(usersIDs.ToArray(), HandleRequestResult);
					}
					else
					{
						FacebookManager.MakeAskHelpRequest(usersIDs.ToArray(), HandleRequestResult);
					}
				}
			}
		}

		private void HandleRequestResult(FacebookManager.SEND_REQUEST_RESULT requestResult)
		{
			// Success sends analytics and closes as accepted; an error offers a retry of
			// TrySendRequests, which reads the current checks again; a cancel leaves the dialog
			// open as it is.
			if (requestResult == FacebookManager.SEND_REQUEST_RESULT.OK)
			{
				if (dialogData.askForPaywallHelp)
				{
					NotifyObservers(AnalyticsEvent.SOCIAL,
						new System.Collections.Generic.Dictionary<AnalyticsEventParam, object>()
						{
							{ AnalyticsEventParam.SOCIAL_TOTAL_FRIENDS, FacebookManager.InGameFriends.Count },
							{ AnalyticsEventParam.IS_SHARE, false },
							{ AnalyticsEventParam.SHARE_LOCATION, "ask_help_dialog_ask_blockage_help" }
						});
				}
				else
				{
					// Example: three checked friends give REQUESTS_NUM 3, followed by a SOCIAL
					// event with the total friend count.
					NotifyObservers(AnalyticsEvent.LIFE_REQUESTED,
						new System.Collections.Generic.Dictionary<AnalyticsEventParam, object>()
						{
							{ AnalyticsEventParam.REQUESTS_NUM, lastRequestRecepientsNum }
						});

					NotifyObservers(AnalyticsEvent.SOCIAL,
						new System.Collections.Generic.Dictionary<AnalyticsEventParam, object>()
						{
							{ AnalyticsEventParam.SOCIAL_TOTAL_FRIENDS, FacebookManager.InGameFriends.Count },
							{ AnalyticsEventParam.IS_SHARE, false },
							{ AnalyticsEventParam.SHARE_LOCATION, "ask_help_dialog_ask_lifes" }
						});
				}

				Close(true);
			}
			else if (requestResult == FacebookManager.SEND_REQUEST_RESULT.ERROR)
			{
				DialogsController.ShowNoConnectionDialog(TrySendRequests);
			}
			else if (requestResult == FacebookManager.SEND_REQUEST_RESULT.CANCELLED)
			{
			}
		}



		#region IAnalyticsEventSender - Send events to analysticManager

		public void RegisterEventsObserver(IAnalyticsObserver observer)
		{
			analyticsObservers.Add(observer);
		}

		public void RemoveEventsObserver()
		{
			analyticsObservers.Clear();
		}

		public void NotifyObservers(AnalyticsEvent eventType, System.Collections.Generic.Dictionary<AnalyticsEventParam, object> eventParams = null)
		{
			// Observers are called in registration order with the same parameter dictionary, which
			// may be null.
			for (int i = 0; i < analyticsObservers.Count; i++)
			{
				analyticsObservers[i].OnNotify(eventType, eventParams);
			}
		}

		#endregion
	}
}
