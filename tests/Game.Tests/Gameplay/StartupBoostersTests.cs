using System.Linq;
using Game.Base.Boosters;
using Game.Base.Configs;
using UnityEngine;
using Xunit;

namespace Gameplay
{
	// G18: the startup boosters chosen on the map, each applied at its time.
	public class StartupBoostersTests : GameTest
	{
		[Fact]
		public void StartupBoostersAddThreeMovesGiveEveryKnightAnAuraAndFireCatapultsAtTheAttack()
		{
			GameplayScene.StartLevelPastTutorials(23, 1, BoosterType.STARTUP_ADDITIONAL_MOVES, BoosterType.STARTUP_ATTACK_AURA, BoosterType.STARTUP_KILL_ENEMIES);
			Assert.True(GameplayScene.WaitForPlay());
			Assert.True(Engine.RunUntil(() => GameplayScene.MovesText.text == "7", 10));
			Assert.All(Enumerable.Range(0, 24).Select(i => GameplayScene.Model.GetUnitData(i / 3, i % 3)), unit => Assert.True(unit.AttackAura > 0));
			Assert.Equal(9, GameplayScene.EnemyModel.UnitsCount);

			GameplayScene.Click(GameplayScene.AttackButton);
			Assert.True(Engine.RunUntil(() => GameplayScene.EnemyModel.UnitsCount == 6, 30));
			Assert.Equal(24, GameplayScene.Model.UnitsLeft);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
