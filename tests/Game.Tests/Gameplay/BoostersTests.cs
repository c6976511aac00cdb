/*
 * Each test starts a level from a fixed seed and drives the boosters as a player does, by clicking
 * a booster's button and then tapping its target cells. After each use it checks the board or the
 * enemies, and that the booster's stock fell by one. The uses within a test run in order on the
 * same board, so each step starts from the board the previous booster left. The last test sets the
 * player's progress and stock first, then checks that a locked booster is refused and an empty one
 * opens the shop.
 */
using System.Linq;
using Game.Base;
using Game.Base.Boosters;
using Game.Base.Configs;
using Game.Base.Units;
using Game.Behaviour;
using Game.UI.Dialogs;
using UnityEngine;
using Xunit;
using static Gameplay.GameplayTestSteps;

namespace Gameplay
{
	// G16: boosters on the player field; G17: boosters on the enemy field; their stock and lock rules.
	public class BoostersTests : GameTest
	{
		/// <summary>
		/// Read through reflection on each access, so it always returns the model the player field
		/// controller holds at that moment.
		/// </summary>
		static PlayerField Model => GameplayTestSteps.Model;

		/// <summary>
		/// Taps the picks in the order given, then waits for play to resume. The expected count of
		/// 2 rests on each booster starting with three in stock, so a test may use each type only
		/// once.
		/// </summary>
		static void UsePlayerBooster(BoosterType type, params (int col, int row)[] picks)
		{
			GameplayTestSteps.Click(GameplayScene.Boosters[type]);
			foreach (var (col, row) in picks)
				GameplayTestSteps.TapCell(GameplayScene.PlayerField, col, row);
			Assert.True(GameplayTestSteps.WaitForPlay());
			Assert.Equal(2, PlayerParams.GetBoosterCount(type));
		}

		[Fact]
		public void PlayerFieldBoostersCleanseTrainColourAndUniteKnightsTakingOneEach()
		{
			PlayerParams.AvailableLevelNum = 19;
			GameplayTestSteps.StartLevelPastTutorials(10);
			Assert.True(GameplayTestSteps.WaitForPlay());
			Assert.True(Model.FieldHasEffects());

			UsePlayerBooster(BoosterType.CLEANSE);
			Assert.False(Model.FieldHasEffects());

			// The front knight of the top row is the master of any match it takes part in.
			UsePlayerBooster(BoosterType.TRAINING, (7, 0));
			// Checks for at least level 2, not an exact level.
			Assert.True(Model.GetUnitData(7, 0).Level >= 2);

			PlayerUnitData.Color newColor = Model.GetUnitData(7, 0).color;
			// Scans the 24 cells column by column: i maps to (i / 3, i % 3), so i = 7 gives (2,
			// 1). It takes the first cell whose colour differs from the front knight's, and throws
			// if every cell shares that colour.
			var other = Enumerable.Range(0, 24).Select(i => (col: i / 3, row: i % 3)).First(cell => Model.GetUnitData(cell.col, cell.row).color != newColor);
			PlayerUnitData.Color oldColor = Model.GetUnitData(other.col, other.row).color;
			// The cell to recolour is tapped first, then the front knight. The assertion checks
			// only that the cell's colour changed.
			UsePlayerBooster(BoosterType.COLORING, other, (7, 0));
			Assert.NotEqual(oldColor, Model.GetUnitData(other.col, other.row).color);

			int attack = Model.GetUnitData(7, 0).AttackValue;
			UsePlayerBooster(BoosterType.UNION, (7, 0));
			Assert.True(Model.GetUnitData(7, 0).AttackValue > attack);
			Assert.Empty(Engine.Exceptions);
		}

		/// <summary>
		/// A col of -1 (the default) taps nothing, which suits a booster with no target. It waits
		/// up to 20 seconds for the input panel to come back, then 60 more frames for the effects
		/// to settle before checking the stock.
		/// </summary>
		static void UseEnemyBooster(BoosterType type, int col = -1, int row = -1)
		{
			GameplayTestSteps.Click(GameplayScene.Boosters[type]);
			if (col >= 0)
				GameplayTestSteps.TapCell(GameplayScene.EnemyField, col, row);
			Engine.RunUntil(() => GameplayScene.InputPanel.Enabled, 20);
			Engine.Step(60);
			Assert.Equal(2, PlayerParams.GetBoosterCount(type));
		}

		[Fact]
		public void EnemyFieldBoostersStrikeStunFreezeAndBombardTheEnemiesTakingOneEach()
		{
			PlayerParams.AvailableLevelNum = 17;
			GameplayTestSteps.StartLevelPastTutorials(23);
			Assert.True(GameplayTestSteps.WaitForPlay());
			// The 60 frames that follow let the view settle before enemy cells are tapped at their
			// screen positions.
			GameplayTestSteps.Click(GameplayScene.WatchEnemyButton);
			Engine.Step(60);
			var enemies = GameplayScene.EnemyField;

			UseEnemyBooster(BoosterType.LIGHTING, 0, 0);
			Assert.False(enemies.GetUnit(0, 0).IsAlive());
			Assert.Equal(8, GameplayTestSteps.EnemyModel.UnitsCount);

			EnemyUnit stunned = enemies.GetUnit(2, 1);
			UseEnemyBooster(BoosterType.STUN, 2, 1);
			// The stunned unit from (2, 1) is expected to end up in column 0 of the same row.
			Assert.Same(stunned, enemies.GetUnit(0, 1));

			UseEnemyBooster(BoosterType.FREEZE, 1, 2);
			// Every living unit on the 3 × 3 enemy cells must be frozen, not only the tapped one;
			// i maps to (i / 3, i % 3).
			Assert.All(Enumerable.Range(0, 9).Select(i => enemies.GetUnit(i / 3, i % 3)).Where(unit => unit != null && unit.IsAlive()), unit => Assert.True(unit.Frozen));

			UseEnemyBooster(BoosterType.METEORS);
			Assert.True(GameplayTestSteps.EnemyModel.UnitsCount < 8);
			Assert.Empty(Engine.Exceptions);
		}

		// A locked booster shows its unlock hint and stays in stock; one out of stock opens the booster shop.
		[Fact]
		public void ALockedBoosterIsRefusedAndAnEmptyOneOpensTheShop()
		{
			PlayerParams.AvailableLevelNum = 8;
			// With three in stock at the start, removing three leaves TRAINING empty.
			PlayerParams.SubstractBooster(BoosterType.TRAINING, 3);
			GameplayTestSteps.StartLevelPastTutorials(8);
			Assert.True(GameplayTestSteps.WaitForPlay());

			GameplayTestSteps.Click(GameplayScene.Boosters[BoosterType.COLORING]);
			GameplayTestSteps.TapCell(GameplayScene.PlayerField, 7, 0);
			// The refused COLORING keeps all three in stock, and no shop opens.
			Assert.Equal(3, PlayerParams.GetBoosterCount(BoosterType.COLORING));
			Assert.Null(ShownDialog<BoosterShopDialog>());

			GameplayTestSteps.Click(GameplayScene.Boosters[BoosterType.TRAINING]);
			Assert.NotNull(WaitForDialog<BoosterShopDialog>());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
