using System.IO;
using System.Linq;
using Game.Base;
using Game.Base.Configs;
using Game.Behaviour;
using Game.UI.Dialogs;
using UnityEngine;
using Xunit;
using static Gameplay.GameplayTestSteps;

namespace Gameplay
{
	// G12: a wave lost on level 25 (a test layout: an undead before a strong orc, a weak orc before a strong
	// necromancer, a strong orc boss before a weak orc; two waves of 3 moves).
	public class WavesTests : GameTest
	{
		[Fact]
		public void ALostWaveRevivesTheUndeadRunsTheOrcBossRegroupsTheRowAndStartsTheNextWave()
		{
			GameplayTestSteps.StartLevelPastTutorials(25);
			Assert.True(GameplayTestSteps.WaitForPlay());
			GameplayTestSteps.Click(GameplayScene.AttackButton);

			Assert.True(WaitForNextWave());
			Assert.Equal("2/2", GameplayScene.WaveNumText.text);
			var enemies = GameplayScene.EnemyField;
			Assert.True(enemies.GetUnit(0, 0) is UndeadUnit undead && undead.IsAlive());
			Assert.True(enemies.GetUnit(0, 2) is EnemyUnit orc && !(orc is OrcBossUnit) && orc.IsAlive());
			Assert.Contains(Enumerable.Range(0, 2).SelectMany(row => Enumerable.Range(0, 2).Select(col => enemies.GetUnit(col, row))), unit => unit is OrcBossUnit);
			Assert.Equal("3", GameplayScene.MovesText.text);
			Assert.Equal(24, Enumerable.Range(0, 8).Sum(col => Enumerable.Range(0, 3).Count(row => GameplayTestSteps.Model.GetUnitData(col, row) != null)));
			Assert.Empty(Engine.Exceptions);
		}

		// The orc boss runs into a row where no enemy stands: it lands at the row's start.
		[Fact]
		public void TheOrcBossRunsIntoARowWithNoEnemyLeft()
		{
			GameplayTestSteps.PutConfigsInPlace();
			string path = Path.Combine(Application.persistentDataPath, "Levels", "25.xml");
			LevelConfig level = ConfigLoader.LoadConfigAtPath(path, false);
			for (int row = 0; row < 2; row++)
				for (int col = 0; col < level.enemyField[row].Count; col++)
					level.enemyField[row][col] = new EnemyCell(null, CellType.NONE);
			ConfigLoader.SerializeObject(level, path);
			GameplayTestSteps.StartLevelPastTutorials(25);
			Assert.True(GameplayTestSteps.WaitForPlay());
			GameplayTestSteps.Click(GameplayScene.AttackButton);

			Assert.True(WaitForNextWave());
			Assert.Contains(new[] { 0, 1 }.Select(row => GameplayScene.EnemyField.GetUnit(0, row)), unit => unit is OrcBossUnit);
			Assert.Empty(Engine.Exceptions);
		}

		// The last wave lost: past level 3 an extra wave is offered first.
		[Fact]
		public void PastLevelThreeLosingTheLastWaveOffersAnExtraWave()
		{
			PlayerParams.AvailableLevelNum = 4;
			GameplayTestSteps.StartLevelPastTutorials(25);
			Assert.True(GameplayTestSteps.WaitForPlay());
			GameplayTestSteps.Click(GameplayScene.AttackButton);
			Assert.True(WaitForNextWave());
			GameplayTestSteps.Click(GameplayScene.AttackButton);
			Assert.True(Engine.RunUntil(() => ShownDialog<ContinueDialog>() != null || ShownDialog<LooseDialog>() != null, 120));
			Assert.NotNull(ShownDialog<ContinueDialog>());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
