using System;
using System.IO;
using System.Linq;
using Game.Base;
using Game.Base.Configs;
using Game.Base.Units;
using UnityEngine;
using Xunit;

namespace Gameplay
{
	// The strengths the level progress rests on (the filler's difficulty tweaks, the level-end analytics): a row of
	// knights, and the enemies left once the knights the level plans have fought, on small hand-built levels.
	public class StrengthRulesTests : GameTest
	{
		static PlayerUnitSettings Knights => Settings.GetPlayerSettings();

		// Lays out level 3 (one round of five moves; three orcs and a wall a row) by hand, saves it where the game
		// reads its levels and plays it: the level's own strength helper.
		static StrengthCalculationHelper Play(Action<LevelConfig> layOut)
		{
			GameplayTestSteps.PutConfigsInPlace();
			string path = Path.Combine(Application.persistentDataPath, "Levels", "3.xml");
			LevelConfig level = ConfigLoader.LoadConfigAtPath(path, false);
			layOut(level);
			ConfigLoader.SerializeObject(level, path);
			GameplayTestSteps.StartLevelPastTutorials(3);
			Assert.True(GameplayTestSteps.WaitForPlay());
			return (StrengthCalculationHelper)GameplayTestSteps.Field(GameplayScene.Game, "progressCalculation");
		}

		static void Knight(LevelConfig level, int col, int row, int unitLevel, int attackAura = 0, params CellType[] effects)
		{
			level.rounds[0].playerCells[col][row] = new PlayerCell(col, row, PlayerFieldUnitType.PLAYER_UNIT, effects, PlayerUnitData.Color.NONE, unitLevel, attackAura);
		}

		// The middle row: a knight in mist, one in stone, a level 2 and a level 3 knight, four of level 1.
		static void MistStoneAndLevels(LevelConfig level)
		{
			Knight(level, 0, 1, 1, 0, CellType.MIST);
			Knight(level, 1, 1, 1, 0, CellType.PETRIFICATION_LEVEL1);
			Knight(level, 2, 1, 2);
			Knight(level, 3, 1, 3);
		}

		static int EnemyFieldStrength() => Enumerable.Range(0, GameplayTestSteps.EnemyModel.Cols)
			.SelectMany(col => Enumerable.Range(0, GameplayTestSteps.EnemyModel.Rows).Select(row => GameplayTestSteps.EnemyModel.GetUnitData(col, row)))
			.Where(unit => unit != null).Sum(unit => unit.AttackValue);

		[Fact]
		public void ARowCountsAKnightInMistOnlyWhenMistIsIgnoredAndAKnightInStoneNever()
		{
			StrengthCalculationHelper strength = Play(MistStoneAndLevels);
			int levelsAndFront = 4 * Knights.attackLevel1 + Knights.attackLevel2 + Knights.attackLevel3;
			Assert.Equal(levelsAndFront + Knights.attackLevel1, strength.CalcPlayerRowStrength(1, true));
			Assert.Equal(levelsAndFront, strength.CalcPlayerRowStrength(1, false));
			Assert.Equal(8 * Knights.attackLevel1, strength.CalcPlayerRowStrength(0, false));
			Assert.Empty(Engine.Exceptions);
		}

		// An immortal skeleton (its necromancer beside it) counts twice at the start; the planned knights add their
		// levels and auras, a knight in stone nothing.
		[Fact]
		public void TheEnemiesLeftAreTheFieldWithImmortalSkeletonsDoubledLessThePlannedKnightsWithTheirAuras()
		{
			StrengthCalculationHelper strength = Play(level =>
			{
				MistStoneAndLevels(level);
				Knight(level, 7, 0, 1, 2);
				level.enemyField[0][0] = new EnemyCell(new UndeadUnitData(), CellType.NONE);
				level.enemyField[0][1] = new EnemyCell(new NecromancerUnitData(), CellType.NONE);
			});
			var skeleton = (UndeadUnitData)GameplayTestSteps.EnemyModel.GetUnitData(0, 0);
			Assert.True(skeleton.Immortal);
			int planned = 21 * Knights.attackLevel1 + Knights.attackLevel2 + Knights.attackLevel3 + 2;
			float skeletonExtra = skeleton.AttackValue * (Settings.GetSkeletonSettings().strengthMultiplyer - 1);
			Assert.Equal((int)(EnemyFieldStrength() + skeletonExtra) - planned, strength.EnemyStrength);
			Assert.Equal(100f, strength.GetLevelProgress());
			Assert.Empty(Engine.Exceptions);
		}

		// A coloured ogre in the last row: the planned knights count divided by the colour multiplier.
		[Fact]
		public void AColouredEnemyInTheLastRowWeakensThePlannedKnights()
		{
			StrengthCalculationHelper strength = Play(level =>
				level.enemyField[2][0] = new EnemyCell(new MightyUnitData { color = PlayerUnitData.Color.RED }, CellType.NONE));
			int planned = 24 * Knights.attackLevel1;
			Assert.Equal(EnemyFieldStrength() - (int)(planned / ConfigLoader.GetDynamicDifficultyConfig().colorUnitsPowerMultiplyer), strength.EnemyStrength);
			Assert.Empty(Engine.Exceptions);
		}

		// A strong orc leaves the enemy ahead: no progress at the start; a merging move is a gain over the round's
		// planned knights, and one of five moves is used.
		[Fact]
		public void AMergingMoveAddsItsGainToTheLevelProgressAndUsesAMove()
		{
			StrengthCalculationHelper strength = Play(level => ((SimpleEnemyUnitData)level.enemyField[0][0].unitData).additionalDamage = 20);
			int start = strength.EnemyStrength;
			Assert.True(start > 0);
			Assert.Equal(0f, strength.GetLevelProgress());
			Assert.Equal(100f, strength.GetMovesLeftPercent());

			Assert.True(GameplayTestSteps.FindDrag(true, false, out int row, out int cols));
			GameplayTestSteps.DragRow(row, cols);
			Assert.True(GameplayTestSteps.WaitForPlay());
			int gain = Enumerable.Range(0, 3).Sum(line => strength.CalcPlayerRowStrength(line, true)) - 24 * Knights.attackLevel1;
			Assert.True(gain > 0);
			Assert.Equal(gain, strength.PlayerStrength);
			Assert.Equal(start, strength.EnemyStrength);
			Assert.Equal(100f - (float)(start - gain) / start * 100f, strength.GetLevelProgress(), 3);
			Assert.Equal(80f, strength.GetMovesLeftPercent(), 3);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
