/*
 * Starts level 23 with three startup boosters chosen, then checks that each one acts at its own
 * time. The extra moves and the knights' auras are in place once play begins. The kill booster
 * acts only when the attack button is pressed.
 */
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
			GameplayTestSteps.StartLevelPastTutorials(23, 1, BoosterType.STARTUP_ADDITIONAL_MOVES, BoosterType.STARTUP_ATTACK_AURA, BoosterType.STARTUP_KILL_ENEMIES);
			Assert.True(GameplayTestSteps.WaitForPlay());
			Assert.True(Engine.RunUntil(() => GameplayScene.MovesText.text == "7", 10));
			// i / 3 and i % 3 walk all 24 cells column by column, for example i = 23 gives column
			// 7 and row 2, so every knight on the 8 by 3 field must have an aura.
			Assert.All(Enumerable.Range(0, 24).Select(i => GameplayTestSteps.Model.GetUnitData(i / 3, i % 3)), unit => Assert.True(unit.AttackAura > 0));
			Assert.Equal(9, GameplayTestSteps.EnemyModel.UnitsCount);

			GameplayTestSteps.Click(GameplayScene.AttackButton);
			// The enemy count drops from 9 to 6 only after the attack starts, and no knight is
			// lost on the way.
			Assert.True(Engine.RunUntil(() => GameplayTestSteps.EnemyModel.UnitsCount == 6, 30));
			Assert.Equal(24, GameplayTestSteps.Model.UnitsLeft);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
