/*
 * Each test starts a level from a fixed seed whose layout holds a special cell or enemy, waits for
 * play, and records the relevant state. It then triggers a move or an attack and checks the
 * outcome through the player and enemy models. Attacks run until a lose, continue or win dialog
 * shows. Expected values are worked out from the board just before the attack, such as knight
 * attack sums per row and colour, so the checks follow the seeded layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Base;
using Game.Base.Configs;
using Game.Base.Units;
using Game.Behaviour;
using Game.UI.Dialogs;
using UnityEngine;
using Xunit;
using static Gameplay.GameplayTestSteps;

namespace Gameplay
{
	// G19: special cells and enemies — magic fire, mist, night, move blockers and stone, coloured walls and ogres, bosses.
	public class SpecialCellsTests : GameTest
	{
		/// <summary>
		/// Sums the attack of the knights of one colour in a row across all eight columns, skipping
		/// empty cells.
		/// </summary>
		static int KnightsAttack(int row, PlayerUnitData.Color color)
		{
			return Enumerable.Range(0, 8).Select(col => GameplayTestSteps.Model.GetUnitData(col, row))
				.Where(unit => unit != null && unit.color == color).Sum(unit => unit.AttackValue);
		}

		/// <summary>
		/// Every enemy unit on the field, column by column, skipping empty cells.
		/// </summary>
		static List<UnitData> Enemies()
		{
			EnemyField enemies = GameplayTestSteps.EnemyModel;
			return Enumerable.Range(0, enemies.Cols).SelectMany(col => Enumerable.Range(0, enemies.Rows).Select(row => enemies.GetUnitData(col, row)))
				.Where(unit => unit != null).ToList();
		}

		/// <summary>
		/// The attack counts as over once any of the three end dialogs shows.
		/// </summary>
		static bool AttackOver()
		{
			return ShownDialog<LooseDialog>() != null || ShownDialog<ContinueDialog>() != null || ShownDialog<WinDialog>() != null;
		}

		/// <summary>
		/// Every cell of the 8 × 3 board whose effect is mist, column by column.
		/// </summary>
		static List<CellIndex> MistCells()
		{
			return Enumerable.Range(0, 8).SelectMany(col => Enumerable.Range(0, 3).Select(row => new CellIndex(col, row)))
				.Where(cell => GameplayTestSteps.Model.GetCellEffect(cell.col, cell.row) == CellType.MIST).ToList();
		}

		// Level 17: red magic fire before the enemies of the middle row, and no wizard to put it out.
		[Fact]
		public void MagicFireBurnsTheKnightsOfOtherColoursAndLetsItsOwnColourThrough()
		{
			GameplayTestSteps.StartLevelPastTutorials(17);
			Assert.True(GameplayTestSteps.WaitForPlay());
			// The fire stands on enemy cell (0, 1), in front of the middle row.
			MagicFire fire = GameplayScene.EnemyField.GetMagicWall(0, 1);
			Assert.True(fire.Active);
			int redAttack = KnightsAttack(1, PlayerUnitData.Color.RED);
			// Knights of other colours in the middle row are gathered before the attack, so the
			// test can check afterwards that they are dead.
			var burnt = Enumerable.Range(0, 8).Select(col => GameplayScene.PlayerField.GetUnit(col, 1))
				.Where(unit => unit != null && unit.Color() != PlayerUnitData.Color.RED).ToList();

			GameplayTestSteps.Click(GameplayScene.AttackButton);
			Assert.True(Engine.RunUntil(AttackOver, 120));
			Assert.All(burnt, unit => Assert.False(unit.IsAlive()));
			Assert.True(fire.Active);
			Assert.Equal(CellType.MAGIC_WALL_RED, GameplayTestSteps.EnemyModel.GetCellEffect(0, 1));
			// Only the red knights get through, so the enemy at (1, 1) loses their total attack:
			// with a red total of 1, it ends at 1. The enemy at (2, 1) stays at 2.
			Assert.Equal(2 - redAttack, GameplayTestSteps.EnemyModel.GetUnitData(1, 1).AttackValue);
			Assert.Equal(2, GameplayTestSteps.EnemyModel.GetUnitData(2, 1).AttackValue);
			Assert.All(new[] { 0, 2 }, row => Assert.Equal(0, GameplayTestSteps.EnemyModel.GetUnitData(0, row).AttackValue));
			Assert.Empty(Engine.Exceptions);
		}

		// Level 10: two cells of mist in the middle row.
		[Fact]
		public void MistSpreadsAfterAMoveThatClearsNoneAndItsKnightsStayOutOfTheAttack()
		{
			GameplayTestSteps.StartLevelPastTutorials(10);
			Assert.True(GameplayTestSteps.WaitForPlay());
			List<CellIndex> mist = MistCells();
			Assert.Equal(2, mist.Count);
			Assert.True(GameplayTestSteps.FindDrag(false, false, out int row, out int cols));
			GameplayTestSteps.DragRow(row, cols);

			List<CellIndex> spread = MistCells();
			// A move that clears no mist adds one cell of mist and keeps the old ones.
			Assert.Equal(3, spread.Count);
			Assert.All(mist, cell => Assert.Contains(cell, spread));
			CellIndex added = spread.Single(cell => !mist.Contains(cell));
			// The new cell must touch an old one, at a distance of exactly one step (column
			// difference plus row difference).
			Assert.Contains(mist, cell => Math.Abs(cell.col - added.col) + Math.Abs(cell.row - added.row) == 1);

			// The knights in the mist and their positions are recorded before the attack.
			// Afterwards they must be alive and in the same place.
			var afraid = spread.Select(cell => GameplayScene.PlayerField.GetUnit(cell.col, cell.row)).ToList();
			var places = afraid.Select(unit => unit.transform.position).ToList();
			GameplayTestSteps.Click(GameplayScene.AttackButton);
			Assert.True(Engine.RunUntil(AttackOver, 120));
			Assert.All(afraid, unit => Assert.True(unit.IsAlive()));
			Assert.Equal(places, afraid.Select(unit => unit.transform.position).ToList());
			Assert.Empty(Engine.Exceptions);
		}

		// Level 16, a night level: some cells lie in the dark, their knights asleep; only the other cells have a light.
		[Fact]
		public void ANightLevelsDarkCellsPutTheirKnightsToSleepAndTheOthersAreLit()
		{
			GameplayTestSteps.StartLevelPastTutorials(16);
			Assert.True(GameplayTestSteps.WaitForPlay());
			var lights = (NightLight[,])GameplayTestSteps.Field(GameplayScene.PlayerField, "lightCells");
			var cells = Enumerable.Range(0, 8).SelectMany(col => Enumerable.Range(0, 3).Select(row => new CellIndex(col, row))).ToList();
			// On this level the dark cells are those with the matching blocker effect.
			var dark = cells.Where(cell => GameplayTestSteps.Model.GetCellEffect(cell.col, cell.row) == CellType.MATCHING_BLOCKER).ToList();
			Assert.NotEmpty(dark);
			// A cell has no light object exactly when it is dark.
			Assert.All(cells, cell => Assert.Equal(dark.Contains(cell), lights[cell.col, cell.row] == null));
			// Each dark cell's knight plays the "zzz" animation on track 0.
			Assert.All(dark, cell => Assert.Equal("zzz", ((Spine.Unity.SkeletonAnimation)GameplayTestSteps.Field(GameplayScene.PlayerField.GetUnit(cell.col, cell.row),
				"animationComponent")).state.GetCurrent(0).animation.name));
			Assert.Empty(Engine.Exceptions);
		}

		[Theory]
		[InlineData(9, 6)]  // a move blocker
		[InlineData(8, 2)]  // a petrified knight
		public void AMoveBlockerOrAPetrifiedKnightHoldsItsCellWhenItsRowIsDragged(int level, int col)
		{
			GameplayTestSteps.StartLevelPastTutorials(level);
			Assert.True(GameplayTestSteps.WaitForPlay());
			// The held unit is in row 0 at the given column and reports that it cannot move.
			PlayerUnitData held = GameplayTestSteps.Model.GetUnitData(col, 0);
			Assert.False(held.CanMove());
			var before = Enumerable.Range(0, 8).Select(c => GameplayTestSteps.Model.GetUnitData(c, 0)).ToList();

			GameplayTestSteps.DragRow(0, 1);
			Assert.Same(held, GameplayTestSteps.Model.GetUnitData(col, 0));
			// The rest of the row must still change, so the drag did take place.
			Assert.NotEqual(before, Enumerable.Range(0, 8).Select(c => GameplayTestSteps.Model.GetUnitData(c, 0)).ToList());
			Assert.Empty(Engine.Exceptions);
		}

		// Level 8, seed 4: a drag of column 3 upwards makes a run of three yellow knights beside the double stone at (5, 2).
		[Fact]
		public void AMergeBesideADoubleStoneLeavesASingleStone()
		{
			GameplayTestSteps.StartLevelPastTutorials(8, 4);
			Assert.True(GameplayTestSteps.WaitForPlay());
			PlayerUnitData stone = GameplayTestSteps.Model.GetUnitData(5, 2);
			Assert.True(stone.HasEffect(PlayerUnitEffect.PETRIFICATION_LEVEL2));

			// Column 3 is dragged up by one row; the merge happens beside the stone at (5, 2).
			GameplayTestSteps.DragColumn(3, -1);
			Assert.True(GameplayTestSteps.WaitForPlay());
			Assert.Equal(PlayerUnitData.Color.YELLOW, GameplayTestSteps.Model.GetUnitData(4, 2).color);
			Assert.Equal(2, GameplayTestSteps.Model.GetUnitData(4, 2).Level);
			Assert.False(stone.HasEffect(PlayerUnitEffect.PETRIFICATION_LEVEL2));
			// The same unit object drops from double stone to single stone.
			Assert.True(stone.HasEffect(PlayerUnitEffect.PETRIFICATION_LEVEL1));
			Assert.Empty(Engine.Exceptions);
		}

		// Level 14: a blue and a green wall; level 15: a green and a yellow ogre.
		[Theory]
		[InlineData(14)]
		[InlineData(15)]
		public void ColouredWallsAndOgresAreHurtOnlyByKnightsOfTheirColour(int level)
		{
			GameplayTestSteps.StartLevelPastTutorials(level);
			Assert.True(GameplayTestSteps.WaitForPlay());
			// For each coloured wall or ogre, the expected attack is its attack minus the attack
			// of the same-coloured knights in its row, floored at zero. An attack of 5 against 3
			// gives 2, and against 7 gives 0.
			var expected = new Dictionary<UnitData, int>();
			for (int col = 0; col < GameplayTestSteps.EnemyModel.Cols; col++)
				for (int row = 0; row < 3; row++)
				{
					UnitData enemy = GameplayTestSteps.EnemyModel.GetUnitData(col, row);
					PlayerUnitData.Color color = enemy is ColorWallUnitData wall ? wall.wallColor : enemy is MightyUnitData ogre ? ogre.color : PlayerUnitData.Color.NONE;
					if (color != PlayerUnitData.Color.NONE)
						expected[enemy] = Math.Max(0, enemy.AttackValue - KnightsAttack(row, color));
				}
			// Exactly two coloured enemies are expected on each of these levels.
			Assert.Equal(2, expected.Count);

			GameplayTestSteps.Click(GameplayScene.AttackButton);
			Assert.True(Engine.RunUntil(AttackOver, 120));
			Assert.All(expected, pair => Assert.Equal(pair.Value, pair.Key.AttackValue));
			Assert.Empty(Engine.Exceptions);
		}

		// Level 24: a skeleton boss and an ogre boss among plain enemies, two waves.
		[Fact]
		public void ABossLevelIsWonOnceItsBossesDieThoughOtherEnemiesLive()
		{
			PlayerParams.AvailableLevelNum = 24;
			GameplayTestSteps.StartLevelPastTutorials(24);
			Assert.True(GameplayTestSteps.WaitForPlay());
			List<UnitData> enemies = Enemies();
			Assert.Equal(2, enemies.Count(enemy => enemy is IBossData));

			GameplayTestSteps.Click(GameplayScene.AttackButton);
			// The win dialog shows while the counter still reads wave 1 of 2, so the level ends in
			// its first wave.
			Assert.NotNull(WaitForDialog<WinDialog>(120));
			Assert.Equal("1/2", GameplayScene.WaveNumText.text);
			Assert.All(enemies.Where(enemy => enemy is IBossData), boss => Assert.False(boss.IsAlive()));
			// At least one enemy that is not a boss is still alive at the win.
			Assert.Contains(enemies, enemy => !(enemy is IBossData) && enemy.IsAlive());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
