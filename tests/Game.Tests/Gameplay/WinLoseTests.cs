/*
 * Checks how a level ends. Winning level 23 saves stars, score, coins and chest stars, and opens
 * level 24. The in-level settings dialog can leave a level: after a move, leaving asks for
 * confirmation and then shows the lose dialog. Before any action, leaving goes straight to the
 * map.
 */
using Game.Base;
using Game.Base.Configs;
using Game.UI.Dialogs;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Gameplay.GameplayTestSteps;

namespace Gameplay
{
	// G13: the level won; G14: leaving or restarting from the in-level settings.
	public class WinLoseTests : GameTest
	{
		[Fact]
		public void WinningSavesStarsScoreCoinsChestStarsOpensTheNextLevelAndShowsTheWinDialog()
		{
			// Level 23 is made the furthest open level, so winning it must raise this to 24 and
			// mark a new level as opened.
			PlayerParams.AvailableLevelNum = 23;
			int coins = PlayerParams.Coins;
			GameplayTestSteps.StartLevelPastTutorials(23);
			Assert.True(GameplayTestSteps.WaitForPlay());
			GameplayTestSteps.Click(GameplayScene.AttackButton);

			Assert.NotNull(WaitForDialog<WinDialog>(60));
			// Five unused moves and two unplayed waves score 500 + 1000 before the kills and the survivors.
			Assert.True(ScoresManager.Scores > 1500);
			Assert.Equal(3, PlayerParams.GetStarsForLevel(23));
			// The score saved for the level must equal the score the run ended with.
			Assert.Equal(ScoresManager.Scores, PlayerParams.GetScores(23));
			Assert.Equal(24, PlayerParams.AvailableLevelNum);
			Assert.True(PlayerParams.NewLevelOpened);
			Assert.Equal(30 + 2 * 5, PlayerParams.Coins - coins);
			Assert.Equal(3, PlayerParams.StarsForChestReward);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void LeavingAfterAMoveAsksContinuingKeepsTheLevelLeavingShowsTheLoseDialogAndItsRetryStartsItAgain()
		{
			GameplayTestSteps.StartLevelPastTutorials(2);
			Assert.True(GameplayTestSteps.WaitForPlay());
			GameplayTestSteps.DragRow(0, 1);
			// Lives are read after the start and after a move. The retry from the lose dialog
			// starts the level again, and that start costs the one life checked at the end.
			int lives = PlayerParams.Energie;

			GameplayTestSteps.Click(GameplayScene.SettingsButton);
			Assert.True(Press(WaitForDialog<SettingsDialog>(), "exitLevelButton"));
			// "Continue" keeps the level; the confirmation, shown again, then leaves it.
			Assert.True(Press(WaitForDialog<YesNoDialog>(), "acceptButton"));
			Engine.Step(30);
			Assert.Null(ShownDialog<YesNoDialog>());
			GameplayTestSteps.Click(GameplayScene.SettingsButton);
			Assert.True(Press(WaitForDialog<SettingsDialog>(), "exitLevelButton"));
			Assert.True(Press(WaitForDialog<YesNoDialog>(), "dismissButton"));
			// Kept so the wait below can tell the retried level's new game object from the old
			// one.
			var game = GameplayScene.Game;
			Assert.True(Press(WaitForDialog<LooseDialog>(), "acceptButton"));

			Assert.True(Engine.RunUntil(() => GameplayScene.Game != game && GameplayScene.Game != null, 10));
			Assert.True(GameplayTestSteps.WaitForPlay());
			Assert.Equal(lives - 1, PlayerParams.Energie);
			// The retried level starts again with its full five moves; the earlier drag does not
			// carry over.
			Assert.Equal("5", GameplayScene.MovesText.text);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void LeavingBeforeAnyActionGivesTheLifeBackAndGoesToTheMap()
		{
			// Read before the start, so equal lives after leaving mean the life taken to enter was
			// given back.
			int lives = PlayerParams.Energie;
			GameplayTestSteps.StartLevelPastTutorials(2);
			Assert.True(GameplayTestSteps.WaitForPlay());

			GameplayTestSteps.Click(GameplayScene.SettingsButton);
			Assert.True(Press(WaitForDialog<SettingsDialog>(), "exitLevelButton"));

			Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "map", 10));
			Assert.Equal(lives, PlayerParams.Energie);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
