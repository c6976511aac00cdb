using System.Linq;
using Assets.Scripts.Game.UI.Dialogs;
using Facebook.Unity;
using Game.Base;
using Game.Base.Configs;
using Game.UI.Dialogs;
using Game.UI.Menu;
using Map;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Services
{
	// M13: friends asked for paywall help, the mailbox (lives accepted, lives and help sent), friends on the map and
	// the player's own level posted, all as requests through FacebookManager to the Facebook stand-in.
	public class SocialTests : ServicesTest
	{
		static string Friend(string id) => "{\"id\":\"" + id + "\",\"name\":\"Name " + id + "\"}";

		/// <summary>
		/// For example, ("r1", "f1", "send_help") becomes {"id":"r1","from":{"id":"f1","name":"Name
		/// f1"},"data":"send_help"}.
		/// </summary>
		static void Requests(params (string id, string from, string kind)[] requests) =>
			FB.TestSetGraphResponse("me/apprequests", "{\"data\":[" + string.Join(",", requests.Select(request =>
				"{\"id\":\"" + request.id + "\",\"from\":" + Friend(request.from) + ",\"data\":\"" + request.kind + "\"}")) + "]}");

		[Fact]
		public void FriendsNotYetHelpingAreAskedForPaywallHelp()
		{
			PlayerParams.SetGamplayTutorialPassed(TutorialMain.PlayerTutorialEventType.TUTORIAL_PAYWALL, true);
			FB.TestSetLoggedIn("me");
			FB.TestSetAppRequestsSucceed(true);
			FB.TestSetGraphResponse("me/friends", "{\"data\":[" + string.Join(",", new[] { "f1", "f2", "f3" }.Select(Friend)) + "]}");
			// f1 has already sent help, so the help list is expected to offer only f2 and f3.
			Requests(("r1", "f1", "send_help"));
			StartToMap(41);

			Click(Shown<PaywallDialog>(), "Panel/AskFriendsButton", 60);
			PaywallHelpListDialog list = Shown<PaywallHelpListDialog>();
			Assert.Equal(new[] { "f2", "f3" }, list.GetComponentsInChildren<HelpListButton>().Select(row => row.UserID));
			Click(list, "Panel/SendRequestsButton");

			// Assert.Single checks that both friends went out in one request and returns it.
			AppRequestRecord sent = Assert.Single(FB.TestSentAppRequests);
			Assert.Equal("ask_help", sent.data);
			Assert.Equal(new[] { "f2", "f3" }, sent.to);
			Assert.Null(Shown<PaywallHelpListDialog>());
			Assert.Contains(Exponea.TrackedEvents, tracked => tracked.Key == "social" && (string)tracked.Value["share_location"] == "ask_help_dialog_ask_blockage_help");
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void MailboxAcceptsSentLivesAndAnswersAsksFriendsShowOnTheMapAndTheLevelIsPosted()
		{
			FB.TestSetLoggedIn("me");
			FB.TestSetAppRequestsSucceed(true);
			FB.TestSetGraphResponse("me/friends", "{\"data\":[" + Friend("f1") + "," + Friend("f2") + "]}");
			// The score replies place the friends' icons at levels 2 and 3.
			FB.TestSetGraphResponse("f1/scores", "{\"data\":[{\"score\":2}]}");
			FB.TestSetGraphResponse("f2/scores", "{\"data\":[{\"score\":3}]}");
			// f1 asks for a life, f2 sends one and f3 asks for help; each request id answers
			// success so that it can be deleted.
			Requests(("r1", "f1", "ask_life"), ("r2", "f2", "send_life"), ("r3", "f3", "ask_help"));
			foreach (string request in new[] { "r1", "r2", "r3" })
				FB.TestSetGraphResponse(request, "{\"success\":true}");
			PutConfigsInPlace();
			PlayerParams.TutorialStage = 100;
			// One life is spent before the start so that accepting f2's life has room to raise the
			// count by one.
			PlayerParams.ConsumeEnergie();
			int lives = PlayerParams.Energie;
			StartToMap(5);

			Assert.Contains("POST /me/scores", FB.TestApiCalls);
			// Each friend's icon beside the level the friend reached (Map.friendIconPosition).
			Assert.Equal(new[] { 2, 3 }.Select(level => MapSteps.LevelItem(level).transform.position + new Vector3(148, 29, -1)),
				Object.FindObjectsOfType<FacebookUserIcon>().Where(icon => icon.name == "FriendIcon(Clone)").Select(icon => icon.transform.position).OrderBy(position => position.x));
			// The badge counts all three pending requests.
			Assert.Equal("3", MapScene.NotificationsCountText.text);

			Click(MapScene.Menu, "MailButton");
			PostDialog mailbox = Shown<PostDialog>();
			// Only letters with a RequestID are counted, the ones built from requests.
			Assert.Equal(3, mailbox.GetComponentsInChildren<PostDialogLetter>().Count(letter => letter.RequestID != null));

			// Only the sent life is accepted here, and its request r2 is deleted.
			Click(mailbox, "Panel/GetAllHelpButton");
			Assert.Equal(lives + 1, PlayerParams.Energie);
			Assert.Contains("DELETE /r2", FB.TestApiCalls);

			Click(mailbox, "Panel/SendAllHelpButton");
			// Both asks are answered in request order, each as its own request to one friend: a
			// life to f1, help to f3.
			Assert.Equal(new[] { ("send_life", "f1"), ("send_help", "f3") }, FB.TestSentAppRequests.Select(sent => (sent.data, sent.to.Single())));
			Assert.Contains("DELETE /r1", FB.TestApiCalls);
			Assert.Contains("DELETE /r3", FB.TestApiCalls);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void WithoutFacebookTheMailboxAsksToConnectAndAFailedRequestOffersARetry()
		{
			PlayerParams.SetGamplayTutorialPassed(TutorialMain.PlayerTutorialEventType.TUTORIAL_PAYWALL, true);
			// Not logged in, so the mail button shows the connect dialog instead of the mailbox.
			StartToMap(41);
			Click(MapScene.Menu, "MailButton");
			Assert.NotNull(Shown<NoConnectionToFBDialog>());
			Assert.Null(Shown<PostDialog>());

			// Logged in, but the request fails as with no network: nothing sent, a retry offered.
			FB.TestSetLoggedIn("me");
			FB.TestSetGraphResponse("me/friends", "{\"data\":[" + Friend("f1") + "]}");
			Click(Shown<PaywallDialog>(), "Panel/AskFriendsButton", 60);
			Click(Shown<PaywallHelpListDialog>(), "Panel/SendRequestsButton");
			// With no success set for app requests, nothing is sent, the list stays open and a
			// yes/no retry prompt appears.
			Assert.Empty(FB.TestSentAppRequests);
			Assert.NotNull(Shown<PaywallHelpListDialog>());
			Assert.NotNull(Shown<YesNoDialog>());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
