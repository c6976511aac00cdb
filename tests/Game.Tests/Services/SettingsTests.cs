/*
 * Logs in, opens the map settings and presses the four off and logout buttons in turn. It then
 * checks that the dialog swapped to the on and login buttons and that scheduled notifications were
 * cleared. Finally it resets the engine and checks that the three switches were saved.
 */
using AndroidNotifications;
using Facebook.Unity;
using Game.Base.Configs;
using Game.UI.Dialogs;
using Map;
using UnityEngine;
using Xunit;

namespace Services
{
	// M15: the settings dialog on the map (sound, music, pushes, Facebook); leaving a level from its settings is
	// in WinLoseTests (G14).
	public class SettingsTests : ServicesTest
	{
		[Fact]
		public void MapSettingsTurnSoundMusicAndPushesOffLogOutAndAreKeptForTheNextStart()
		{
			FB.TestSetLoggedIn("me");
			StartToMap(5);
			// Notifications must exist first, or the later empty check would prove nothing about
			// disabling pushes.
			Assert.NotEmpty(LocalNotification.Scheduled);

			Click(MapScene.Menu, "SettingsButton");
			SettingsDialog settings = Shown<SettingsDialog>();
			Assert.False(Find(settings, "Panel/LoginFBButton").activeSelf);
			foreach (string button in new[] { "SoundOffButton", "MusicOffButton", "DisablePushButton", "LogoutFBButton" })
				Click(settings, "Panel/" + button);

			Assert.True(Find(settings, "Panel/SoundOnButton").activeSelf);
			Assert.True(Find(settings, "Panel/LoginFBButton").activeSelf);
			Assert.False(FB.IsLoggedIn);
			Assert.Empty(LocalNotification.Scheduled);

			Engine.Reset();
			ResetGameStatics();
			Assert.False(PlayerParams.SoundEnabled);
			Assert.False(PlayerParams.MusicEnabled);
			Assert.False(PlayerParams.AllowPushes);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
