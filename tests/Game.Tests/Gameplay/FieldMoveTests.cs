/*
 * Each test starts level 3 from a fixed seed, waits until the player may play, and works the board
 * through the input panel or the shared drag helpers. It compares board snapshots taken before and
 * after, which hold unit references, so a test can tell a unit that moved from one that was newly
 * made. FindDrag chooses a drag that makes, or avoids, a match. That keeps the expected moves
 * count and the layout predictable.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Base;
using Game.Base.Configs;
using Game.Base.Units;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Gameplay
{
	// G2–G6: the player's moves on the board through the input panel.
	public class FieldMoveTests : GameTest
	{
		/// <summary>
		/// A snapshot of unit references, indexed [col, row], so later checks use Assert.Same to
		/// follow the same knight to its new cell.
		/// </summary>
		static PlayerUnitData[,] Board()
		{
			var board = new PlayerUnitData[8, 3];
			for (int col = 0; col < 8; col++)
				for (int row = 0; row < 3; row++)
					board[col, row] = GameplayTestSteps.Model.GetUnitData(col, row);
			return board;
		}

		/// <summary>
		/// Chooses between a column drag and a row drag, so one loop can test both.
		/// </summary>
		static bool Drag(bool column, int line, int cells) => column ? GameplayTestSteps.DragColumn(line, cells) : GameplayTestSteps.DragRow(line, cells);

		// A finger's tap on the field (pointer 0, let go before the click comes) is a click, as the mouse's is.
		[Fact]
		public void AFingerTapOnTheFieldIsAClick()
		{
			GameplayTestSteps.StartLevelPastTutorials(3);
			Assert.True(GameplayTestSteps.WaitForPlay());
			int clicks = 0;
			GameplayScene.InputPanel.MouseClick += () => clicks++;
			// A touch with pointer id 0 is sent as down, then up, then click, in that order;
			// exactly one click must reach the handler.
			var tap = new PointerEventData(null) { pointerId = 0 };
			GameplayScene.InputPanel.OnPointerDown(tap);
			GameplayScene.InputPanel.OnPointerUp(tap);
			GameplayScene.InputPanel.OnPointerClick(tap);
			Assert.Equal(1, clicks);
		}

		[Fact]
		public void DraggingARowAndAColumnRearrangesTheBoardAndCountsEachMove()
		{
			GameplayTestSteps.StartLevelPastTutorials(3);
			Assert.True(GameplayTestSteps.WaitForPlay());
			// Level 3 starts with 5 moves. The pre-decrement gives an expected "4" after the first
			// drag and "3" after the second.
			int moves = 5;
			foreach (bool column in new[] { false, true })
			{
				// A drag that makes no match, so units only rotate along the line. cells may be
				// negative: for a column with cells = -1, row 0 goes to (0 - 1 + 3) % 3 = 2. For a
				// row with cells = 3, column 6 goes to (6 + 3 + 8) % 8 = 1.
				Assert.True(GameplayTestSteps.FindDrag(false, column, out int line, out int cells));
				PlayerUnitData[,] before = Board();
				Assert.True(Drag(column, line, cells));
				for (int col = 0; col < 8; col++)
					for (int row = 0; row < 3; row++)
						if (column && col == line)
							Assert.Same(before[col, row], GameplayTestSteps.Model.GetUnitData(col, (row + cells + 3) % 3));
						else if (!column && row == line)
							Assert.Same(before[col, row], GameplayTestSteps.Model.GetUnitData((col + cells + 8) % 8, row));
						else
							Assert.Same(before[col, row], GameplayTestSteps.Model.GetUnitData(col, row));
				Assert.Equal((--moves).ToString(), GameplayScene.MovesText.text);
			}
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AMatchMergesIntoAStrongerKnightScoresAndPlaysOutItsCascades()
		{
			GameplayTestSteps.StartLevelPastTutorials(3);
			Assert.True(GameplayTestSteps.WaitForPlay());
			Assert.True(GameplayTestSteps.FindDrag(true, false, out int row, out int cols));
			Assert.True(GameplayTestSteps.DragRow(row, cols));
			PlayerUnitData[,] after = Board();
			// Cast flattens the 2-D snapshot, so the check looks at every cell.
			Assert.Contains(after.Cast<PlayerUnitData>(), unit => unit.Level > 1);
			Assert.True(ScoresManager.Scores >= ConfigLoader.GetGameSettingsConfig().scoresForMatchingLevelOne);
			// Once the cascades have played out, no run of three is left on the board.
			Assert.False(GameplayTestSteps.HasMatch(after));
			// The match and its cascades together count as a single move: 5 becomes 4.
			Assert.Equal("4", GameplayScene.MovesText.text);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheKnightsLeftShiftToTheFrontAndTheRearIsRefilledWithNewKnights()
		{
			GameplayTestSteps.StartLevelPastTutorials(3);
			Assert.True(GameplayTestSteps.WaitForPlay());
			var before = new HashSet<PlayerUnitData>();
			foreach (PlayerUnitData unit in Board())
				before.Add(unit);
			Assert.True(GameplayTestSteps.FindDrag(true, false, out int row, out int cols));
			Assert.True(GameplayTestSteps.DragRow(row, cols));
			PlayerUnitData[,] after = Board();
			// In each row, new level-1 knights must fill the low columns (the rear). From the
			// first surviving knight onward, every cell must hold a knight from before.
			for (int line = 0; line < 3; line++)
			{
				int col = 0;
				for (; col < 8 && !before.Contains(after[col, line]); col++)
				{
					Assert.NotEqual(PlayerUnitData.Color.NONE, after[col, line].color);
					Assert.Equal(1, after[col, line].Level);
				}
				for (; col < 8; col++)
					Assert.Contains(after[col, line], before);
			}
			Assert.Contains(after.Cast<PlayerUnitData>(), unit => !before.Contains(unit));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheWaveHasItsMovesAndTheBoardStopsAtZero()
		{
			GameplayTestSteps.StartLevelPastTutorials(3);
			Assert.True(GameplayTestSteps.WaitForPlay());
			// The starting count comes from the first round of the level's config.
			Assert.Equal(LevelData.GetCurrent.LevelConfig.rounds[0].moves.ToString(), GameplayScene.MovesText.text);
			// Five non-matching drags take the count from 5 down to 0.
			for (int moves = 4; moves >= 0; moves--)
			{
				Assert.True(GameplayTestSteps.FindDrag(false, false, out int row, out int cols));
				GameplayTestSteps.DragRow(row, cols);
				Assert.Equal(moves.ToString(), GameplayScene.MovesText.text);
			}
			PlayerUnitData[,] stopped = Board();
			// Drags made at zero moves are expected to change nothing. Assert.Equal compares the
			// two arrays element by element.
			GameplayTestSteps.DragRow(0, 1);
			GameplayTestSteps.DragColumn(0, 1);
			Assert.Equal(stopped, Board());
			Assert.Equal("0", GameplayScene.MovesText.text);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AnIdlePlayerIsShownAMatchAndATouchHidesIt()
		{
			GameplayTestSteps.StartLevelPastTutorials(3);
			Assert.True(GameplayTestSteps.WaitForPlay());
			// 30 frames in, there is no hint yet; the hint must then appear within 6 seconds.
			Engine.Step(30);
			Assert.Null(GameObject.Find("HighlightObject(Clone)"));
			Assert.True(Engine.RunUntil(() => GameObject.Find("HighlightObject(Clone)") != null, 6));
			GameplayTestSteps.TapCell(GameplayScene.PlayerField, 0, 0);
			Assert.Null(GameObject.Find("HighlightObject(Clone)"));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
