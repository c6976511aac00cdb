/*
 * Shows incoming friend requests as letters cloned from a template: ask-life and blockage-help
 * requests become letters the player answers, and accept-life requests become letters the player
 * collects. InitializeWithData adds a letter for each request not already shown and sets the state
 * of the two bulk buttons. Send-all sends lives first and then blockage help, going through
 * SendLifesCompleteHandler and SendBlockageHelp to AllHelpSent. Get-all accepts lives, and
 * AcceptLifesComplete grants energy for them. Finished letters are removed one after another with
 * a small delay, and the remaining letters get a matching delay. The letter lists are created in
 * FirstInitialize and emptied by Reset.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Analytics;
using Game.ExternalServices.Facebook;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
	public class PostDialog : DialogBase<PostDialogData>, IAnalyticsEventSender
	{
		[SerializeField]
		private PostDialogLetter sampleLetter;

		[SerializeField]
		private Button sendAllHelpButton;

		[SerializeField]
		private Button getAllHelpButton;

		[SerializeField]
		private RectTransform fakeGrid;

		[SerializeField]
		private GameObject noNewMessagesText;

		/// <summary>
		/// Seconds added between the starts of successive letter removals.
		/// </summary>
		[SerializeField]
		private float delayBeforeRemove = 0.01f;

		/// <summary>
		/// Letters the player answers; SEND_LIFE and SEND_HELP letters share this list.
		/// </summary>
		private List<PostDialogLetter> helpLetters;

		/// <summary>
		/// Letters for lives the player can collect, all of type GET_LIFE.
		/// </summary>
		private List<PostDialogLetter> acceptLifeLetters;

		#region IAnalyticsEventSender

		private System.Collections.Generic.List<IAnalyticsObserver> analyticsObservers = new System.Collections.Generic.List<IAnalyticsObserver>();

		#endregion

		public override void InitializeWithData(PostDialogData dialogData)
		{
			base.InitializeWithData(dialogData);
			// Counts only letters created in this call, so letters kept from an earlier call do
			// not affect the empty-message check.
			int currentlyInLists = 0;
			if (FacebookManager.AskLifeRequests != null)
			{
				for (int i = 0; i < FacebookManager.AskLifeRequests.Count; ++i)
				{
					FriendRequestData friendRequest = FacebookManager.AskLifeRequests[i];

					// A friend gets at most one SEND_LIFE letter, but may also have a separate
					// SEND_HELP letter in the same list.
					bool exists = helpLetters.Exists(item => item.UserID == friendRequest.friendID && item.Type == PostDialogLetter.DialogType.SEND_LIFE);

					if (!exists)
					{
						PostDialogLetter letter = Instantiate<PostDialogLetter>(sampleLetter);
						letter.followItem.GetComponent<RectTransform>().SetParent(fakeGrid);
						letter.GetComponent<RectTransform>().SetParent(sampleLetter.transform.parent);
						letter.Initialize(PostDialogLetter.DialogType.SEND_LIFE, friendRequest.requestID, friendRequest.friendID, friendRequest.userName);
						letter.gameObject.SetActive(true);
						helpLetters.Add(letter);
						++currentlyInLists;
					}
				}
			}

			if (FacebookManager.AcceptLifeRequests != null)
			{
				for (int i = 0; i < FacebookManager.AcceptLifeRequests.Count; ++i)
				{
					FriendRequestData friendRequest = FacebookManager.AcceptLifeRequests[i];
					
					// Accept-life letters are matched on friend ID alone, so two such requests
					// from one friend produce one letter.
					bool exists = acceptLifeLetters.Exists(item => item.UserID == friendRequest.friendID);

					if (!exists)
					{
						PostDialogLetter letter = Instantiate<PostDialogLetter>(sampleLetter);
						letter.followItem.GetComponent<RectTransform>().SetParent(fakeGrid);
						letter.GetComponent<RectTransform>().SetParent(sampleLetter.transform.parent);
						letter.Initialize(PostDialogLetter.DialogType.GET_LIFE, friendRequest.requestID, friendRequest.friendID, friendRequest.userName);
						letter.gameObject.SetActive(true);
						acceptLifeLetters.Add(letter);
						++currentlyInLists;
					}
				}
			}

			if (FacebookManager.AskForBlockageHelpRequests != null)
			{
				for (int i = 0; i < FacebookManager.AskForBlockageHelpRequests.Count; ++i)
				{
					FriendRequestData friendRequest = FacebookManager.AskForBlockageHelpRequests[i];
					
					bool exists = helpLetters.Exists(item => item.UserID == friendRequest.friendID && item.Type == PostDialogLetter.DialogType.SEND_HELP);
					if (!exists)
					{
						PostDialogLetter letter = Instantiate<PostDialogLetter>(sampleLetter);
						letter.followItem.GetComponent<RectTransform>().SetParent(fakeGrid);
						letter.GetComponent<RectTransform>().SetParent(sampleLetter.transform.parent);
						letter.Initialize(PostDialogLetter.DialogType.SEND_HELP, friendRequest.requestID, friendRequest.friendID, friendRequest.userName);
						letter.gameObject.SetActive(true);
						helpLetters.Add(letter);
						++currentlyInLists;
					}
				}
			}

			noNewMessagesText.SetActive(currentlyInLists == 0);
			// Each bulk button is usable and outlined only while its list has letters.
			sendAllHelpButton.interactable = helpLetters.Count != 0;
			sendAllHelpButton.GetComponentInChildren<Outline>().enabled = helpLetters.Count != 0;
			getAllHelpButton.interactable = acceptLifeLetters.Count != 0;
			getAllHelpButton.GetComponentInChildren<Outline>().enabled = acceptLifeLetters.Count != 0;

			sampleLetter.gameObject.SetActive(false);
		}

		protected override void FirstInitialize()
		{
			base.FirstInitialize();
			ObserversRegisterer.RegisterAnalyticsEventSenders(this);

			sendAllHelpButton.onClick.AddListener(SendAllHelpButtonClicked);
			getAllHelpButton.onClick.AddListener(GetAllHelpButtonClicked);

			// The lists are created here, once; InitializeWithData and Reset both assume they
			// exist.
			helpLetters = new List<PostDialogLetter>();
			acceptLifeLetters = new List<PostDialogLetter>();
		}

		protected override void Reset()
		{
			base.Reset();
			// Destroys every letter in both lists and empties them, so the next InitializeWithData
			// builds the full set again.
			for (int i = 0; i < helpLetters.Count; i++)
			{
				if (helpLetters[i].gameObject != null)
				{
					Destroy(helpLetters[i].gameObject);
				}
			}

			for (int i = 0; i < acceptLifeLetters.Count; i++)
			{
				if (acceptLifeLetters[i].gameObject != null)
				{
					Destroy(acceptLifeLetters[i].gameObject);
				}
			}
			helpLetters.Clear();
			acceptLifeLetters.Clear();
		}

		private void GetAllHelpButtonClicked()
		{
			// Request IDs come from FacebookManager's current list, not from the letters; the
			// close buttons stay disabled until the result arrives.
			string[] acceptRequestIDs = new string[FacebookManager.AcceptLifeRequests.Count];

			for (int i = 0; i < acceptRequestIDs.Length; i++)
			{
				acceptRequestIDs[i] = FacebookManager.AcceptLifeRequests[i].requestID;
			}

			SetCloseButtonsEnabled(false);
			FacebookManager.AcceptLifes(acceptRequestIDs, AcceptLifesComplete);
		}

		private void AcceptLifesComplete(List<string> successIDs, List<string> failIDs)
		{
			// Counted as a total failure when the number of failures equals the number of collect
			// letters; the user can then retry the whole accept.
			if (failIDs.Count == acceptLifeLetters.Count)
			{
				SetCloseButtonsEnabled(true);
				DialogsController.ShowNoConnectionDialog(GetAllHelpButtonClicked);
			}
			else
			{
				NotifyObservers(AnalyticsEvent.LIFE_RECEIVED, 
					new System.Collections.Generic.Dictionary<AnalyticsEventParam, object>()
					{
						{ AnalyticsEventParam.LIFE_RECEIVED_NUM, successIDs.Count }
					});

				NotifyObservers(AnalyticsEvent.SOCIAL,
					new System.Collections.Generic.Dictionary<AnalyticsEventParam, object>()
					{
						{ AnalyticsEventParam.SOCIAL_TOTAL_FRIENDS, FacebookManager.InGameFriends.Count },
						{ AnalyticsEventParam.IS_SHARE, false },
						{ AnalyticsEventParam.SHARE_LOCATION, "post_dialog_receive_lifes" }
					});

				SetCloseButtonsEnabled(true);
				float removeTime = 0;

				// Energy is added once per successful ID, even if no letter matches that ID.
				Game.Base.Configs.PlayerParams.AddEnergieFromFriend(successIDs.Count);

				// Matched letters are removed with staggered delays. Example: with
				// delayBeforeRemove 0.01 and three matches, removals start at 0, 0.01 and 0.02,
				// leaving removeTime at 0.03; unmatched IDs add no delay.
				for (int i = 0; i < successIDs.Count; i++)
				{
					int index = acceptLifeLetters.FindIndex(item => item.RequestID == successIDs[i]);
					if (index < 0)
					{
						continue;
					}
					acceptLifeLetters[index].Remove(removeTime);
					acceptLifeLetters.RemoveAt(index);
					removeTime += delayBeforeRemove;
				}

				// Remaining letters in both lists get their RemoveAnimationTime plus the total
				// stagger before following.
				for (int i = 0; i < acceptLifeLetters.Count; i++)
				{
					acceptLifeLetters[i].SetDelayedFollow(acceptLifeLetters[i].RemoveAnimationTime + removeTime);
				}

				for (int i = 0; i < helpLetters.Count; i++)
				{
					helpLetters[i].SetDelayedFollow(helpLetters[i].RemoveAnimationTime + removeTime);
				}

				if (acceptLifeLetters.Count == 0)
				{
					getAllHelpButton.interactable = false;
					getAllHelpButton.GetComponentInChildren<Outline>().enabled = false;
				}
			}
		}

		private void SendAllHelpButtonClicked()
		{
			// Lives are sent first when ask-life requests exist; otherwise it goes straight to
			// blockage help.
			if (FacebookManager.AskLifeRequests != null && FacebookManager.AskLifeRequests.Count != 0)
			{
				string[] friendIDs = new string[FacebookManager.AskLifeRequests.Count];
				
				for (int i = 0; i < friendIDs.Length; i++)
				{
					friendIDs[i] = FacebookManager.AskLifeRequests[i].friendID;
				}

				SetCloseButtonsEnabled(false);
				// Disabled so a second tap cannot start another send while this request runs.
				sendAllHelpButton.interactable = false;
				FacebookManager.MakeSendLifeRequest(friendIDs, SendLifesCompleteHandler); 
			}
			else
			{
				SendBlockageHelp();
			}
		}

		private void SendLifesCompleteHandler(FacebookManager.SEND_REQUEST_RESULT requestResult)
		{
			if (requestResult == FacebookManager.SEND_REQUEST_RESULT.OK)
			{
				// LIFE_SENT_NUM counts the SEND_LIFE letters in the list, not the IDs that were
				// sent.
				NotifyObservers(AnalyticsEvent.LIFE_SENT, 
					new System.Collections.Generic.Dictionary<AnalyticsEventParam, object>()
					{
						{ AnalyticsEventParam.LIFE_SENT_NUM, helpLetters.Count(item => item.Type == PostDialogLetter.DialogType.SEND_LIFE) }
					});

				NotifyObservers(AnalyticsEvent.SOCIAL,
					new System.Collections.Generic.Dictionary<AnalyticsEventParam, object>()
					{
						{ AnalyticsEventParam.SOCIAL_TOTAL_FRIENDS, FacebookManager.InGameFriends.Count },
						{ AnalyticsEventParam.IS_SHARE, false },
						{ AnalyticsEventParam.SHARE_LOCATION, "post_dialog_send_lifes" }
					});

				// Chains on to the blockage-help send when such requests exist; otherwise it
				// finishes as if all help were sent.
				if (FacebookManager.AskForBlockageHelpRequests.Count > 0)
				{
					SendBlockageHelp();
				}
				else
				{
					AllHelpSent(requestResult);
				}

			}
			else if (requestResult == FacebookManager.SEND_REQUEST_RESULT.ERROR)
			{
				// An error restores the buttons and offers a retry of the whole send-all, which
				// sends the lives again.
				SetCloseButtonsEnabled(true);
				sendAllHelpButton.interactable = true;
				DialogsController.ShowNoConnectionDialog(SendAllHelpButtonClicked);
			}
			else if (requestResult == FacebookManager.SEND_REQUEST_RESULT.CANCELLED)
			{
				SetCloseButtonsEnabled(true);
				sendAllHelpButton.interactable = true;
			}
		}

		private void SendBlockageHelp()
		{
			// Recipients are the friend IDs of every blockage-help request; the result goes to
			// AllHelpSent.
			string[] friendIDs = new string[FacebookManager.AskForBlockageHelpRequests.Count];

			for (int i = 0; i < friendIDs.Length; i++)
			{
				friendIDs[i] = FacebookManager.AskForBlockageHelpRequests[i].friendID;
			}

			SetCloseButtonsEnabled(false);
			sendAllHelpButton.interactable = false;
			FacebookManager.MakeSendHelpRequest(friendIDs, AllHelpSent);
		}

		private void AllHelpSent(FacebookManager.SEND_REQUEST_RESULT requestResult)
		{
			// An error offers a retry of the whole send-all; the clean-up below runs for every
			// result.
			if (requestResult == FacebookManager.SEND_REQUEST_RESULT.ERROR)
			{
				DialogsController.ShowNoConnectionDialog(SendAllHelpButtonClicked);
			}

			SetCloseButtonsEnabled(true);
			float removeTime = 0;

			// While blockage-help requests remain, SEND_HELP letters are kept and only the others
			// are removed; when none remain, every help letter goes. Example: two SEND_LIFE
			// letters and one SEND_HELP letter with requests still pending remove the two life
			// letters at 0 and 0.01.
			bool noBlockageHelpRequests = FacebookManager.AskForBlockageHelpRequests == null
				|| FacebookManager.AskForBlockageHelpRequests.Count == 0;

			for (int i = 0; i < helpLetters.Count; i++)
			{
				if (!noBlockageHelpRequests && helpLetters[i].Type == PostDialogLetter.DialogType.SEND_HELP)
				{
					continue;
				}
				helpLetters[i].Remove(removeTime);
				// Slots are nulled instead of removed so indexes stay valid during the loop;
				// RemoveAll drops them afterwards.
				helpLetters[i] = null;
				removeTime += delayBeforeRemove;
			}

			helpLetters.RemoveAll(item => item == null);

			for (int i = 0; i < acceptLifeLetters.Count; i++)
			{
				acceptLifeLetters[i].SetDelayedFollow(acceptLifeLetters[i].RemoveAnimationTime + removeTime);
			}

			if (helpLetters.Count == 0)
			{
				for (int i = 0; i < helpLetters.Count; i++)
				{
					helpLetters[i].SetDelayedFollow(helpLetters[i].RemoveAnimationTime + removeTime);
				}
			}
			else
			{
				// Letters remain, so the send-all button is usable and outlined again.
				sendAllHelpButton.interactable = true;
				sendAllHelpButton.GetComponentInChildren<Outline>().enabled = true;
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
			// Calls each observer in registration order with the same parameters.
			for (int i = 0; i < analyticsObservers.Count; i++)
			{
				analyticsObservers[i].OnNotify(eventType, eventParams);
			}
		}

		#endregion
	}
}
