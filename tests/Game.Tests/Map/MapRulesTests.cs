/*
 * Checks the map's rules by placing a saved player at a level, starting the game to the map, then
 * clicking through EventSystem and stepping frames so the UI can react before each assert. The
 * tests share the static PlayerParams and map scene state. Every test ends by checking that no
 * frame threw.
 */
using System;
using Game.Base.Boosters;
using Game.Base.Configs;
using Game.UI.Dialogs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Map
{
	// The rules the map jobs rest on: level taps, the daily reward's day count.
	public class MapRulesTests : GameTest
	{

		/// <summary>
		/// PlayerAt has to run before Open, because Open starts the game, which reads the player as
		/// saved at that moment.
		/// </summary>
		static void OpenMapAt(int level)
		{
			MapSteps.PlayerAt(level);
			MapSteps.Open();
		}

		static void Tap(int level)
		{
			EventSystem.Click(MapSteps.LevelItem(level).gameObject);
			// Fifteen frames give the click's handler time to open or refuse a dialog before the
			// caller asserts.
			Engine.Step(15);
		}

		[Fact]
		public void MapStopsListeningWhileTheLevelDialogIsOpenAndListensAgainAfterDismiss()
		{
			OpenMapAt(12);
			Tap(12);
			var dialog = UnityEngine.Object.FindObjectOfType<OpenLevelDialog>();
			var levelText = MapSteps.Part(dialog, "LevelText").GetComponent<Text>();
			// EndsWith checks only the level number, so any label text before it does not matter.
			Assert.EndsWith("12", levelText.text);

			// A tap on another level while the dialog is open must leave the text at 12, which
			// shows the map ignored the tap.
			Tap(10);
			Assert.EndsWith("12", levelText.text);

			EventSystem.Click(MapSteps.Part(dialog, "DismissButton"));
			Engine.Step(15);
			Assert.False(dialog.Visible);
			// After the dismiss, the same tap shows the same dialog object again, now filled in
			// for level 10.
			Tap(10);
			Assert.True(dialog.Visible);
			Assert.EndsWith("10", levelText.text);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ALockedLevelDoesNotOpenAndWithoutLivesALevelTapAsksForLives()
		{
			OpenMapAt(4);
			Tap(5);
			// With the player at level 4, level 5 is locked, so no level dialog may exist at all.
			Assert.Null(UnityEngine.Object.FindObjectOfType<OpenLevelDialog>());

			// The loop stops when ConsumeEnergie returns false or the count reaches zero, so it
			// ends even if consuming fails early.
			while (PlayerParams.ConsumeEnergie() && PlayerParams.Energie > 0) { }
			Tap(4);
			Assert.Null(UnityEngine.Object.FindObjectOfType<OpenLevelDialog>());
			// With no lives left, a tap on an open level shows the ask-lives dialog instead of the
			// level dialog.
			Assert.True(UnityEngine.Object.FindObjectOfType<AskLivesDialog>().Visible);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void DailyRewardOnceADayAndTheDayAfterTheSeventhIsTheFirst()
		{
			OpenMapAt(9);
			PlayerParams.SetGamplayTutorialPassed(Game.Base.TutorialMain.PlayerTutorialEventType.TUTORIAL_ENDLESS_ENERGIE, true);
			for (int day = 1; day <= 6; day++)
			{
				// Moving the last receive time back a day lets each call count as a new day, and
				// after six calls the index is 6, as asserted below.
				PlayerParams.LastDailyRewardReceiveTime = DateTime.Now.AddDays(-1);
				PlayerParams.ReceiveCurrentDailyReward();
			}
			Assert.Equal(6, PlayerParams.CurrentDailyRewardIndex);
			// Moved back once more so that the button click below takes the seventh day's reward.
			PlayerParams.LastDailyRewardReceiveTime = DateTime.Now.AddDays(-1);
			int coins = PlayerParams.Coins, meteors = PlayerParams.GetBoosterCount(BoosterType.METEORS);

			EventSystem.Click(MapScene.DailyRewardButton.gameObject);
			Engine.Step(15);
			// The seventh reward pays 100 coins and one meteor booster, and the index wraps back
			// to 0.
			Assert.Equal(coins + 100, PlayerParams.Coins);
			Assert.Equal(meteors + 1, PlayerParams.GetBoosterCount(BoosterType.METEORS));
			Assert.Equal(0, PlayerParams.CurrentDailyRewardIndex);
			var dialog = UnityEngine.Object.FindObjectOfType<DailyRewardDialog>();
			EventSystem.Click(MapSteps.Part(dialog, "AcceptButton"));
			Engine.Step(15);
			// Accepting the daily reward leads on to the chest reward dialog.
			Assert.True(UnityEngine.Object.FindObjectOfType<ChestRewardDialog>().Visible);

			// A second click on the same day shows the dialog again with Accept disabled, so the
			// coins and the index stay the same.
			coins = PlayerParams.Coins;
			EventSystem.Click(MapScene.DailyRewardButton.gameObject);
			Engine.Step(15);
			Assert.True(dialog.Visible);
			Assert.False(MapSteps.Part(dialog, "AcceptButton").GetComponent<Button>().interactable);
			Assert.Equal(coins, PlayerParams.Coins);
			Assert.Equal(0, PlayerParams.CurrentDailyRewardIndex);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
