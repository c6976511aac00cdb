using System.Linq;
using Assets.Scripts.Game.UI.Dialogs;
using Facebook.Unity;
using Game.Base;
using Game.Base.Configs;
using Game.UI.Dialogs;
using Map;
using UnityEngine;
using Xunit;

namespace Services
{
	// M14: reaching a level listed in PaywallSettings starts a paywall: the level stays locked until passed by coins
	// (PaywallDialog) or by three friends' help (their requests fetched on the map).
	public class PaywallTests : ServicesTest
	{
		public PaywallTests()
		{
			PlayerParams.SetGamplayTutorialPassed(TutorialMain.PlayerTutorialEventType.TUTORIAL_PAYWALL, true);
		}

		static void HelpFrom(params string[] friends) =>
			FB.TestSetGraphResponse("me/apprequests", "{\"data\":[" + string.Join(",", friends.Select((friend, i) =>
				"{\"id\":\"r" + i + "\",\"from\":{\"id\":\"" + friend + "\",\"name\":\"" + friend + "\"},\"data\":\"send_help\"}")) + "]}");

		[Fact]
		public void PaywallLevelStaysLockedUntilPaidWithCoinsAndTooFewCoinsOpenTheShop()
		{
			StartToMap(41);

			Assert.Equal(40, PlayerParams.AvailableLevelNum);
			PaywallDialog dialog = Shown<PaywallDialog>();
			int price = ShopManager.Instance.PaywallUnlockPrice;
			Assert.Equal(price.ToString(), Find(dialog, "Panel/BuyUnlockButton/PriceText").GetComponent<UnityEngine.UI.Text>().text);

			PlayerParams.SubstractCoins(PlayerParams.Coins - (price - 1));
			Click(dialog, "Panel/BuyUnlockButton");
			Assert.NotNull(Shown<ShopDialog>());
			Assert.Equal(40, PlayerParams.AvailableLevelNum);
			Assert.Equal(price - 1, PlayerParams.Coins);

			PlayerParams.AddCoins(1);
			Click(dialog, "Panel/BuyUnlockButton");
			Assert.Equal(41, PlayerParams.AvailableLevelNum);
			Assert.Equal(0, PlayerParams.Coins);
			Assert.False(PlayerParams.PaywallActive);
			Assert.Null(Shown<PaywallDialog>());
			// The map tells the block is gone; continuing reloads the map with level 41 open.
			Click(Shown<YesNoDialog>(), "Panel/Buttons/YesButton", 120);
			Assert.True(MapSteps.LevelItem(41).GetComponent<BoxCollider>().enabled);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ThreeFriendsHelpPassThePaywallTwoDoNotAndTheHelpIsKeptForTheNextStart()
		{
			FB.TestSetLoggedIn("me");
			HelpFrom("f1", "f2");
			StartToMap(41);

			Assert.Equal(new[] { "f1", "f2" }, PlayerParams.PaywallHelpFriends);
			Assert.Equal(40, PlayerParams.AvailableLevelNum);

			// GAPS 3: the paywall keys are written with PlayerPrefsElite and read with PlayerPrefs, under the same key.
			PlayerPrefs.Save();
			Engine.Reset();
			ResetGameStatics();
			Assert.True(PlayerParams.PaywallActive);
			Assert.Equal(40, PlayerParams.AvailableLevelNum);

			FB.TestSetLoggedIn("me");
			HelpFrom("f1", "f2", "f2", "f3");
			StartToMap();

			Assert.Equal(41, PlayerParams.AvailableLevelNum);
			Assert.False(PlayerParams.PaywallActive);
			Assert.NotNull(Shown<YesNoDialog>());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
