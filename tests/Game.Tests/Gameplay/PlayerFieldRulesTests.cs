/*
 * The tests build a PlayerField directly from a filler that lays out a board written as text. They
 * call the field's match and shift steps on their own, without the scene. The filler also records
 * the cells it is asked to refill, and the field's events capture the matched runs, the shifts and
 * the new units. Together these let each test check the exact cells the rules touched.
 */
using System.Collections.Generic;
using Game.Base;
using Game.Base.Configs;
using Game.Base.Units;
using UnityEngine;
using Xunit;

namespace Gameplay
{
	// The board rules the moves rest on: which knights match, how the rest shift and what the filler is asked for.
	public class PlayerFieldRulesTests : GameTest
	{
		// Lays out the board from three rows of eight cells: "R1" a red level 1 knight, "--" empty, a trailing
		// "*" petrified, "#" a matching blocker cell; refills each cell asked for with a blue knight.
		class LaidOutFiller : IPlayerFieldFiller
		{
			/// <summary>
			/// Three strings, top row first, each holding eight cells separated by single spaces.
			/// </summary>
			readonly string[] rows;
			/// <summary>
			/// Cells passed to FillEmptyCells, in the order asked, across every call.
			/// </summary>
			public readonly List<CellIndex> Asked = new List<CellIndex>();

			public LaidOutFiller(params string[] rows) { this.rows = rows; }

			public LevelConfig.RandomType RandomType => LevelConfig.RandomType.DEFAULT;

			/// <summary>
			/// The first character picks the colour and the second is the level digit: "R1*" is a
			/// red level-1 knight on a petrified cell. A cell starting with "--" is skipped and
			/// stays empty. Any other first letter throws, since it is missing from the map.
			/// </summary>
			public void CreateFieldData(Field<PlayerUnitData> field)
			{
				var colours = new Dictionary<char, PlayerUnitData.Color> { { 'R', PlayerUnitData.Color.RED }, { 'G', PlayerUnitData.Color.GREEN },
					{ 'B', PlayerUnitData.Color.BLUE }, { 'Y', PlayerUnitData.Color.YELLOW }, { 'P', PlayerUnitData.Color.PURPLE } };
				for (int row = 0; row < 3; row++)
				{
					string[] cells = rows[row].Split(' ');
					for (int col = 0; col < 8; col++)
					{
						if (cells[col].StartsWith("--"))
							continue;
						field.SetUnitData(col, row, new PlayerUnitData(colours[cells[col][0]], cells[col][1] - '0'));
						if (cells[col].EndsWith("*"))
							field.SetCellEffect(col, row, CellType.PETRIFICATION_LEVEL1);
						if (cells[col].EndsWith("#"))
							field.SetCellEffect(col, row, CellType.MATCHING_BLOCKER);
					}
				}
			}

			/// <summary>
			/// Records the request before filling, so the test can compare the cells and their
			/// order.
			/// </summary>
			public void FillEmptyCells(PlayerField field, CellIndex[] cellsToFill)
			{
				Asked.AddRange(cellsToFill);
				foreach (CellIndex cell in cellsToFill)
					field.SetUnitData(cell.col, cell.row, new PlayerUnitData(PlayerUnitData.Color.BLUE));
			}
		}

		/// <summary>
		/// xUnit builds a new instance for every test, so configs are put in place before each one.
		/// </summary>
		public PlayerFieldRulesTests()
		{
			GameplayTestSteps.PutConfigsInPlace();
		}

		[Fact]
		public void ThreeTouchingKnightsOfOneColourAndLevelMergeIntoTheFrontOne()
		{
			// Red knights stand at (5, 0), (6, 0) and (6, 1), an L of three. The run's key is (6,
			// 0), nearest the front, and the other two cells are emptied.
			var field = new PlayerField(new LaidOutFiller(
				"G1 B1 Y1 G1 B1 R1 R1 G1",
				"B1 Y1 G1 B1 Y1 G1 R1 B1",
				"Y1 G1 B1 Y1 G1 B1 Y1 Y1"));
			List<KeyValuePair<CellIndex, CellIndex[]>> matched = null;
			field.UnitsMatched += runs => matched = runs;
			PlayerUnitData front = field.GetUnitData(6, 0);
			Assert.True(field.CheckMatches());
			Assert.Single(matched);
			Assert.Equal(new CellIndex(6, 0), matched[0].Key);
			Assert.Equal(2, matched[0].Value.Length);
			Assert.Contains(new CellIndex(6, 1), matched[0].Value);
			Assert.Contains(new CellIndex(5, 0), matched[0].Value);
			Assert.Same(front, field.GetUnitData(6, 0));
			Assert.Equal(2, front.Level);
			Assert.Null(field.GetUnitData(5, 0));
			Assert.Null(field.GetUnitData(6, 1));
			// With the red knights merged, the board holds no run.
			Assert.False(field.CheckMatches());
		}

		[Fact]
		public void NoRunWhenColoursOrLevelsDifferOrACellIsPetrifiedOrBlocked()
		{
			// Each near-run fails on one rule: R1 R1 R2 has a different level, G1 G1 reaches only
			// two, R1* R1 R1 has a petrified cell, and B1 B1 B1# has a blocked cell.
			Assert.False(new PlayerField(new LaidOutFiller(
				"R1 R1 R2 G1 G1 B1 Y1 Y1",
				"B1 Y1 R1* R1 R1 G1 P1 P1",
				"Y1 G1 B1 B1 B1# P1 G1 R1")).CheckMatches());
		}

		[Fact]
		public void AfterAMatchTheKnightsShiftToTheFrontPastAPetrifiedOneAndTheRearIsRefilled()
		{
			// Top row: blue at 0, green at 1, and a petrified yellow at 5 with empty cells around
			// it.
			var filler = new LaidOutFiller(
				"B1 G1 -- -- -- Y1* -- --",
				"G1 B1 Y1 G1 B1 Y1 G1 B1",
				"Y1 G1 B1 Y1 G1 B1 Y1 G1");
			var field = new PlayerField(filler);
			PlayerUnitData blue = field.GetUnitData(0, 0), green = field.GetUnitData(1, 0), petrified = field.GetUnitData(5, 0);
			Dictionary<CellIndex, int> offsets = null;
			List<CellIndex> added = null;
			field.offsetDone += shifts => offsets = shifts;
			field.newUnitsAdded += cells => added = cells;
			field.MakeOffsetsAndFillEmptyCells();
			// Offsets are keyed by the starting cell. Green moves from column 1 to 7 and blue from
			// 0 to 6, both by 6, passing over the petrified knight, which stays in column 5.
			Assert.Equal(new Dictionary<CellIndex, int> { { new CellIndex(1, 0), 6 }, { new CellIndex(0, 0), 6 } }, offsets);
			Assert.Same(green, field.GetUnitData(7, 0));
			Assert.Same(blue, field.GetUnitData(6, 0));
			Assert.Same(petrified, field.GetUnitData(5, 0));
			// Columns 0 to 4 of the top row end up empty, and the filler is asked for them in that
			// order.
			var rear = new List<CellIndex> { new CellIndex(0, 0), new CellIndex(1, 0), new CellIndex(2, 0), new CellIndex(3, 0), new CellIndex(4, 0) };
			Assert.Equal(rear, filler.Asked);
			Assert.Equal(rear, added);
		}
	}
}
