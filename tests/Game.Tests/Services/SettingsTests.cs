using AndroidNotifications;
using Facebook.Unity;
using Game.Base.Configs;
using Game.UI.Dialogs;
using Gameplay;
using Map;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Services
{
	// M15: the settings dialog on the map (sound, music, pushes, Facebook) and in a level (leaving asks first once
	// the player has moved).
	public class SettingsTests : ServicesTest
	{
		[Fact]
		public void MapSettingsTurnSoundMusicAndPushesOffLogOutAndAreKeptForTheNextStart()
		{
			FB.TestSetLoggedIn("me");
			StartToMap(5);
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

		[Fact]
		public void LeavingALevelAfterAMoveAsksFirstAndContinuingKeepsTheLevel()
		{
			PlayerParams.TutorialStage = 100;
			PlayerParams.AvailableLevelNum = 5;
			GameplayTestSteps.StartLevel(5);
			Assert.True(GameplayTestSteps.WaitForPlay());
			Assert.True(GameplayTestSteps.DragRow(0, 1));

			GameplayTestSteps.Click(GameplayScene.SettingsButton);
			Engine.Step(15);
			Click(Shown<SettingsDialog>(), "Panel/ExitLevelButton");
			YesNoDialog confirmation = Shown<YesNoDialog>();
			Assert.Equal(LanguageManager.Instance.GetTextValue("exit_level_confirm_dialog_text"), Find(confirmation, "Panel/DialogText").GetComponent<Text>().text);

			Click(confirmation, "Panel/Buttons/YesButton");
			Assert.Null(Shown<YesNoDialog>());
			Assert.Equal("gameplay_scene", SceneManager.GetActiveScene().name);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
