/*
 * Connects Facebook from the map's settings dialog through LogInFromSettings, then logs out and
 * connects again. The first login fails until a login user is set with the FB test setter. Coins
 * are read once at the start, so the later asserts show that the 150-coin reward is paid only on
 * the first connection and is kept after a restart.
 */
using Facebook.Unity;
using Game.Base.Configs;
using Game.UI.Dialogs;
using Map;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Meta
{
	// M12: Facebook connected from the map's settings, with coins the first time only, and logged out there.
	public class FacebookRewardTests : MetaTest
	{
		static void LogInFromSettings()
		{
			Click(MapScene.SettingsButton, "");
			Click(Shown<SettingsDialog>(), "Panel/LoginFBButton");
			Click(Shown<NoConnectionToFBDialog>(), "Panel/LoginButton");
		}

		[Fact]
		public void AFailedLoginOffersRetryAndTheFirstConnectionPaysCoinsOnceThenLogoutFromSettings()
		{
			StartToMap(12);
			int coins = PlayerParams.Coins;
			LogInFromSettings();
			// No login user is set yet, so this attempt fails and a retry dialog shows.
			Assert.False(FB.IsLoggedIn);
			YesNoDialog retry = Shown<YesNoDialog>();

			FB.TestSetLoginUser("10001");
			Click(retry, "Panel/Buttons/YesButton");
			Assert.True(FB.IsLoggedIn);
			FacebookConnectSuccessDialog success = Shown<FacebookConnectSuccessDialog>();
			Assert.Equal("150", Find(success, "Panel/RewardCountText").GetComponent<Text>().text);
			Assert.Equal(coins + 150, PlayerParams.Coins);
			Click(success, "Panel/AcceptButton");
			// Accepting the success dialog also closes settings.
			Assert.Null(Shown<SettingsDialog>());

			Click(MapScene.SettingsButton, "");
			SettingsDialog settings = Shown<SettingsDialog>();
			Click(settings, "Panel/LogoutFBButton");
			Assert.False(FB.IsLoggedIn);
			// After the logout, the login button is active again.
			Assert.True(Find(settings, "Panel/LoginFBButton").activeSelf);
			Click(settings, "Panel/DismissButton");

			LogInFromSettings();
			Assert.True(FB.IsLoggedIn);
			Assert.NotNull(Shown<FacebookConnectSuccessDialog>());
			// The second connection shows the success dialog but pays nothing more.
			Assert.Equal(coins + 150, PlayerParams.Coins);
			Restart();
			Assert.True(PlayerParams.FacebookWasConnected);
			Assert.Equal(coins + 150, PlayerParams.Coins);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
