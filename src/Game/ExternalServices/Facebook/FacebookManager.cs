using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace Game.ExternalServices.Facebook
{
	/// <summary>
	/// The game's layer over the Facebook SDK: login, the friends who play, app requests between
	/// them (lives and paywall help) and the level reached, posted and read as the score. A
	/// request's kind travels in its data field: ask_life, send_life, ask_help or send_help.
	/// </summary>
	public static class FacebookManager
	{
		public enum SEND_REQUEST_RESULT
		{
			OK,
			ERROR,
			CANCELLED
		}

		// Request kinds, sent as the request data and sorted by it on fetch.
		private const string ASK_LIFE_DATA = "ask_life";
		private const string SEND_LIFE_DATA = "send_life";
		private const string ASK_HELP_DATA = "ask_help";
		private const string SEND_HELP_DATA = "send_help";

		private const string REQUEST_TITLE = "Knights";
		private const string ASK_LIFE_MESSAGE = "I'm out of lives! Could you send me one?";
		private const string SEND_LIFE_MESSAGE = "Here is a life for you!";
		private const string ASK_HELP_MESSAGE = "Help me get past the blockage!";
		private const string SEND_HELP_MESSAGE = "Here is my help to get past the blockage!";

		private static readonly string[] READ_PERMISSIONS = { "public_profile", "user_friends" };

		/// <summary>
		/// Friends who play the game; null until fetched and after ClearFriends.
		/// </summary>
		public static List<FacebookFriendData> InGameFriends { get; private set; }
		public static bool FriendsFetchError { get; private set; }

		// Requests to this player, null until fetched. AskLife: a friend asks for a life;
		// AcceptLife: a friend sent a life; AskForBlockageHelp: a friend asks for paywall help;
		// AcceptHelp: a friend helped with the paywall.
		public static List<FriendRequestData> AskLifeRequests { get; private set; }
		public static List<FriendRequestData> AcceptLifeRequests { get; private set; }
		public static List<FriendRequestData> AskForBlockageHelpRequests { get; private set; }
		public static List<FriendRequestData> AcceptHelpRequests { get; private set; }
		public static bool RequestsFetchError { get; private set; }

		public static string UserID
		{
			get { return AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.UserId : null; }
		}

		public static void Initialize()
		{
			Initialize(null);
		}

		/// <summary>
		/// Initializes the SDK once; onInitialized runs when it is done, whether or not it worked.
		/// </summary>
		public static void Initialize(Action onInitialized)
		{
			if (FB.IsInitialized)
			{
				if (onInitialized != null)
				{
					onInitialized();
				}
				return;
			}

			FB.Init(() =>
			{
				Debug.Log("fb init complete, initialized: " + FB.IsInitialized);
				if (onInitialized != null)
				{
					onInitialized();
				}
			});
		}

		/// <summary>
		/// Logs in with the permissions the friends, requests and scores calls need (initializing
		/// the SDK first if needed). On success the fetch errors are cleared and the friends
		/// fetched; a login that fails as with no network gives ERROR.
		/// </summary>
		public static void PromptForLogin(Action<SEND_REQUEST_RESULT> onLoginComplete)
		{
			if (!FB.IsInitialized)
			{
				Initialize(() =>
				{
					if (FB.IsInitialized)
					{
						LogIn(onLoginComplete);
					}
					else
					{
						onLoginComplete(SEND_REQUEST_RESULT.ERROR);
					}
				});
				return;
			}

			LogIn(onLoginComplete);
		}

		private static void LogIn(Action<SEND_REQUEST_RESULT> onLoginComplete)
		{
			if (FB.IsLoggedIn)
			{
				OnLoggedIn();
				onLoginComplete(SEND_REQUEST_RESULT.OK);
				return;
			}

			FB.LogInWithReadPermissions(READ_PERMISSIONS, result =>
			{
				if (FB.IsLoggedIn)
				{
					OnLoggedIn();
					onLoginComplete(SEND_REQUEST_RESULT.OK);
				}
				else if (result != null && result.Cancelled)
				{
					onLoginComplete(SEND_REQUEST_RESULT.CANCELLED);
				}
				else
				{
					Debug.Log("fb login failed: " + (result != null ? result.Error : null));
					onLoginComplete(SEND_REQUEST_RESULT.ERROR);
				}
			});
		}

		private static void OnLoggedIn()
		{
			RequestsFetchError = false;
			FetchFriends();
		}

		/// <summary>
		/// Logs out and forgets the friends and requests of the user.
		/// </summary>
		public static void Logout()
		{
			FB.LogOut();
			ClearFriends();
			AskLifeRequests = null;
			AcceptLifeRequests = null;
			AskForBlockageHelpRequests = null;
			AcceptHelpRequests = null;
			RequestsFetchError = false;
		}

		public static void ClearFriends()
		{
			InGameFriends = null;
			FriendsFetchError = false;
		}

		/// <summary>
		/// Reads the friends who play into InGameFriends; not logged in or a failed request sets
		/// FriendsFetchError instead.
		/// </summary>
		public static void FetchFriends()
		{
			if (!FB.IsLoggedIn)
			{
				FriendsFetchError = true;
				return;
			}

			FriendsFetchError = false;
			FB.API("/me/friends?fields=id,name", HttpMethod.GET, result =>
			{
				if (!string.IsNullOrEmpty(result.Error))
				{
					Debug.Log("fb friends fetch failed: " + result.Error);
					FriendsFetchError = true;
					return;
				}

				List<FacebookFriendData> friends = new List<FacebookFriendData>();
				foreach (Dictionary<string, object> friend in GetDataList(result.ResultDictionary))
				{
					friends.Add(new FacebookFriendData(GetString(friend, "name"), GetString(friend, "id")));
				}
				InGameFriends = friends;
			});
		}

		/// <summary>
		/// Reads the app requests sent to this player and sorts them by their data into the four
		/// lists; onDone gets true on an error (not logged in or a failed request).
		/// </summary>
		public static void FetchGameRequests(Action<bool> onDone)
		{
			if (!FB.IsLoggedIn)
			{
				RequestsFetchError = true;
				onDone(true);
				return;
			}

			FB.API("/me/apprequests?fields=id,from,data", HttpMethod.GET, result =>
			{
				if (!string.IsNullOrEmpty(result.Error))
				{
					Debug.Log("fb requests fetch failed: " + result.Error);
					RequestsFetchError = true;
					onDone(true);
					return;
				}

				var askLife = new List<FriendRequestData>();
				var acceptLife = new List<FriendRequestData>();
				var askHelp = new List<FriendRequestData>();
				var acceptHelp = new List<FriendRequestData>();

				foreach (Dictionary<string, object> request in GetDataList(result.ResultDictionary))
				{
					object fromValue;
					request.TryGetValue("from", out fromValue);
					Dictionary<string, object> from = fromValue as Dictionary<string, object>;
					if (from == null)
					{
						continue;
					}

					var requestData = new FriendRequestData(GetString(request, "id"), GetString(from, "name"), GetString(from, "id"));
					switch (GetString(request, "data"))
					{
						case ASK_LIFE_DATA:
							askLife.Add(requestData);
							break;
						case SEND_LIFE_DATA:
							acceptLife.Add(requestData);
							break;
						case ASK_HELP_DATA:
							askHelp.Add(requestData);
							break;
						case SEND_HELP_DATA:
							acceptHelp.Add(requestData);
							break;
					}
				}

				AskLifeRequests = askLife;
				AcceptLifeRequests = acceptLife;
				AskForBlockageHelpRequests = askHelp;
				AcceptHelpRequests = acceptHelp;
				RequestsFetchError = false;
				onDone(false);
			});
		}

		public static void MakeAskLifeRequest(string[] friendIDs, Action<SEND_REQUEST_RESULT> onDone)
		{
			MakeRequest(ASK_LIFE_MESSAGE, ASK_LIFE_DATA, friendIDs, onDone);
		}

		public static void MakeAskHelpRequest(string[] friendIDs, Action<SEND_REQUEST_RESULT> onDone)
		{
			MakeRequest(ASK_HELP_MESSAGE, ASK_HELP_DATA, friendIDs, onDone);
		}

		/// <summary>
		/// Sends lives to the friends; once sent, their life asks are answered: deleted and taken
		/// out of AskLifeRequests.
		/// </summary>
		public static void MakeSendLifeRequest(string[] friendIDs, Action<SEND_REQUEST_RESULT> onDone)
		{
			MakeRequest(SEND_LIFE_MESSAGE, SEND_LIFE_DATA, friendIDs, result =>
			{
				if (result == SEND_REQUEST_RESULT.OK)
				{
					RemoveAnsweredRequests(AskLifeRequests, friendIDs);
				}
				onDone(result);
			});
		}

		/// <summary>
		/// Sends paywall help to the friends; once sent, their help asks are answered: deleted and
		/// taken out of AskForBlockageHelpRequests.
		/// </summary>
		public static void MakeSendHelpRequest(string[] friendIDs, Action<SEND_REQUEST_RESULT> onDone)
		{
			MakeRequest(SEND_HELP_MESSAGE, SEND_HELP_DATA, friendIDs, result =>
			{
				if (result == SEND_REQUEST_RESULT.OK)
				{
					RemoveAnsweredRequests(AskForBlockageHelpRequests, friendIDs);
				}
				onDone(result);
			});
		}

		private static void MakeRequest(string message, string data, string[] friendIDs, Action<SEND_REQUEST_RESULT> onDone)
		{
			if (!FB.IsLoggedIn)
			{
				onDone(SEND_REQUEST_RESULT.ERROR);
				return;
			}

			FB.AppRequest(message, friendIDs, null, null, null, data, REQUEST_TITLE, result =>
			{
				if (result == null || !string.IsNullOrEmpty(result.Error))
				{
					Debug.Log("fb request failed: " + (result != null ? result.Error : null));
					onDone(SEND_REQUEST_RESULT.ERROR);
				}
				else if (result.Cancelled)
				{
					onDone(SEND_REQUEST_RESULT.CANCELLED);
				}
				else
				{
					onDone(SEND_REQUEST_RESULT.OK);
				}
			});
		}

		private static void RemoveAnsweredRequests(List<FriendRequestData> requests, string[] friendIDs)
		{
			if (requests == null)
			{
				return;
			}

			List<FriendRequestData> answered = requests.FindAll(item => Array.IndexOf(friendIDs, item.friendID) >= 0);
			for (int i = 0; i < answered.Count; i++)
			{
				FB.API("/" + answered[i].requestID, HttpMethod.DELETE, null);
				requests.Remove(answered[i]);
			}
		}

		/// <summary>
		/// Accepts the sent lives: each request is deleted, and those deleted leave
		/// AcceptLifeRequests. onDone gets the accepted and the failed request ids.
		/// </summary>
		public static void AcceptLifes(string[] requestIDs, Action<List<string>, List<string>> onDone)
		{
			var accepted = new List<string>();
			var failed = new List<string>();

			if (!FB.IsLoggedIn || requestIDs.Length == 0)
			{
				failed.AddRange(requestIDs);
				onDone(accepted, failed);
				return;
			}

			for (int i = 0; i < requestIDs.Length; i++)
			{
				string requestID = requestIDs[i];
				FB.API("/" + requestID, HttpMethod.DELETE, result =>
				{
					if (string.IsNullOrEmpty(result.Error))
					{
						accepted.Add(requestID);
						if (AcceptLifeRequests != null)
						{
							AcceptLifeRequests.RemoveAll(item => item.requestID == requestID);
						}
					}
					else
					{
						failed.Add(requestID);
					}

					if (accepted.Count + failed.Count == requestIDs.Length)
					{
						onDone(accepted, failed);
					}
				});
			}
		}

		/// <summary>
		/// Loads the user's profile picture; onLoaded runs only when it arrived.
		/// </summary>
		public static void FetchProfilePicture(string userID, Action<Texture2D> onLoaded)
		{
			if (!FB.IsLoggedIn)
			{
				return;
			}

			FB.API("/" + userID + "/picture?type=square&width=128&height=128", HttpMethod.GET, result =>
			{
				if (string.IsNullOrEmpty(result.Error) && result.Texture != null)
				{
					onLoaded(result.Texture);
				}
			});
		}

		/// <summary>
		/// Reads the level the user reached, posted as the score; onLoaded gets 0 when there is
		/// none or it can't be read.
		/// </summary>
		public static void LoadScores(string userID, Action<int> onLoaded)
		{
			if (!FB.IsLoggedIn)
			{
				onLoaded(0);
				return;
			}

			FB.API("/" + userID + "/scores", HttpMethod.GET, result =>
			{
				int level = 0;
				if (string.IsNullOrEmpty(result.Error))
				{
					foreach (Dictionary<string, object> score in GetDataList(result.ResultDictionary))
					{
						object value;
						if (score.TryGetValue("score", out value))
						{
							level = Convert.ToInt32(value);
							break;
						}
					}
				}
				onLoaded(level);
			});
		}

		/// <summary>
		/// Posts the level reached as the player's score; nothing is sent while logged out.
		/// </summary>
		public static void PostScores(int level)
		{
			if (!FB.IsLoggedIn)
			{
				return;
			}

			var formData = new Dictionary<string, string>();
			formData.Add("score", level.ToString());
			FB.API("/me/scores", HttpMethod.POST, result =>
			{
				if (!string.IsNullOrEmpty(result.Error))
				{
					Debug.Log("fb score post failed: " + result.Error);
				}
			}, formData);
		}

		/// <summary>
		/// The entries of a Graph answer's "data" array; none when it has none.
		/// </summary>
		private static List<Dictionary<string, object>> GetDataList(IDictionary<string, object> resultDictionary)
		{
			var entries = new List<Dictionary<string, object>>();
			object data;
			if (resultDictionary != null && resultDictionary.TryGetValue("data", out data) && data is List<object>)
			{
				foreach (object entry in (List<object>)data)
				{
					if (entry is Dictionary<string, object>)
					{
						entries.Add((Dictionary<string, object>)entry);
					}
				}
			}
			return entries;
		}

		private static string GetString(Dictionary<string, object> dictionary, string key)
		{
			object value;
			return dictionary.TryGetValue(key, out value) && value != null ? value.ToString() : null;
		}
	}
}
