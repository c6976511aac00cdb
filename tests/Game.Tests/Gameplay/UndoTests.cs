/*
 * Checks the undo button on level 23, which has four moves. The board is compared through a string
 * snapshot before and after each undo. The first undo rewinds one move for free. A later undo
 * needs a confirm dialog and an available rewarded video; without a video it does nothing. An undo
 * just after a booster asks first.
 */
using System.Linq;
using Game.Base;
using Game.Base.Boosters;
using Game.Base.Configs;
using Game.Base.Units;
using Game.UI.Dialogs;
using UnityEngine;
using Xunit;
using static Gameplay.GameplayTestSteps;

namespace Gameplay
{
	// G15: undo — the first one free, later ones after a rewarded video.
	public class UndoTests : GameTest
	{
		/// <summary>
		/// Joins the 24 cells column by column, writing "-" for an empty cell and colour plus level
		/// otherwise, so two equal strings mean the same layout.
		/// </summary>
		static string Board() => string.Join(",", Enumerable.Range(0, 24).Select(i => GameplayTestSteps.Model.GetUnitData(i / 3, i % 3)).Select(unit => unit == null ? "-" : unit.color + "" + unit.Level));

		// The field is rebuilt from the model with a 0.5 s appear animation before it takes input again.
		static void Undo()
		{
			GameplayTestSteps.Click(GameplayScene.UndoButton);
			Assert.True(GameplayTestSteps.WaitForPlay());
			Engine.Step(30);
		}

		static void Start()
		{
			GameplayTestSteps.StartLevelPastTutorials(23);
			Assert.True(GameplayTestSteps.WaitForPlay());
		}

		[Fact]
		public void TheFirstUndoIsFreeAndALaterOneRewindsAfterAWatchedVideo()
		{
			// The paid undo shows its dialog only with a network and a video both reported as
			// available. The no-video test sets neither, and no dialog shows there.
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			PluginManager.TestSetVideoAvailable(true);
			Start();
			string before = Board();
			GameplayTestSteps.DragRow(1, 2);
			// Level 23 starts with "4" moves, so one drag leaves "3".
			Assert.Equal("3", GameplayScene.MovesText.text);

			Undo();
			Assert.Equal(before, Board());
			Assert.Equal("4", GameplayScene.MovesText.text);
			Assert.Equal(0, ScoresManager.Scores);

			GameplayTestSteps.DragRow(1, 2);
			string afterOneMove = Board();
			GameplayTestSteps.DragRow(0, 3);
			Assert.Equal("2", GameplayScene.MovesText.text);
			Engine.Step(30);
			GameplayTestSteps.Click(GameplayScene.UndoButton);
			Assert.True(Press(WaitForDialog<YesNoDialog>(), "acceptButton"));
			// After the video, both moves are taken back at once: the board matches the level
			// start, not the state after the first move.
			Assert.True(Engine.RunUntil(() => GameplayScene.MovesText.text == "4", 10));
			Assert.True(GameplayTestSteps.WaitForPlay());
			Assert.Equal(before, Board());
			Assert.NotEqual(afterOneMove, Board());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void WithNoVideoToWatchALaterUndoRewindsNothing()
		{
			Start();
			GameplayTestSteps.DragRow(1, 2);
			Undo();
			GameplayTestSteps.DragRow(1, 2);
			string after = Board();

			GameplayTestSteps.Click(GameplayScene.UndoButton);
			Engine.Step(60);
			// Without a video no dialog appears, and the board and the move count stay as they
			// were after the drag.
			Assert.Null(ShownDialog<YesNoDialog>());
			Assert.Equal(after, Board());
			Assert.Equal("3", GameplayScene.MovesText.text);
			Assert.Empty(Engine.Exceptions);
		}

		// Undo right after a booster would take the booster back: the game asks first.
		[Fact]
		public void UndoAfterABoosterAsksFirst()
		{
			Start();
			PlayerParams.AvailableLevelNum = 23;
			GameplayTestSteps.DragRow(1, 2);
			GameplayTestSteps.Click(GameplayScene.Boosters[BoosterType.TRAINING]);
			GameplayTestSteps.TapCell(GameplayScene.PlayerField, 7, 0);
			Assert.True(GameplayTestSteps.WaitForPlay());
			string trained = Board();

			GameplayTestSteps.Click(GameplayScene.UndoButton);
			// The dialog is only shown, never accepted, so the trained board and the used move
			// must both stay.
			Assert.NotNull(WaitForDialog<YesNoDialog>(5));
			Assert.Equal(trained, Board());
			Assert.Equal("3", GameplayScene.MovesText.text);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
