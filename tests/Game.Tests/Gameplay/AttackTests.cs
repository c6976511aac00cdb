/*
 * Six gameplay checks on levels 1 and 3, each starting from the fresh data path and reset statics
 * that GameTest gives. Each starts its level through GameplayTestSteps, waits for play, and clicks
 * scene buttons. It then advances the engine with Step or RunUntil and reads private state of the
 * game objects by field name. Two small helpers scan the enemy model and detect the lose dialog,
 * which marks the end of a fight. Every test ends by requiring that the engine caught no
 * exceptions.
 */
using System.Collections.Generic;
using Game.Base;
using Game.Base.Configs;
using Game.Base.Units;
using Game.Behaviour;
using Game.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Gameplay
{
	// G7–G11, G21: looking at both armies, the strength labels, the attack and its speed, the score bar.
	public class AttackTests : GameTest
	{
		/// <summary>
		/// Scans every column and row of the enemy model and keeps the non-null cells. The attack
		/// test reads these same entries again after the fight to see which enemies died.
		/// </summary>
		static List<UnitData> Enemies()
		{
			var enemies = new List<UnitData>();
			for (int col = 0; col < GameplayTestSteps.EnemyModel.Cols; col++)
				for (int row = 0; row < GameplayTestSteps.EnemyModel.Rows; row++)
					if (GameplayTestSteps.EnemyModel.GetUnitData(col, row) != null)
						enemies.Add(GameplayTestSteps.EnemyModel.GetUnitData(col, row));
			return enemies;
		}

		/// <summary>
		/// True only while a LooseDialog exists and is active in the hierarchy. The attack tests
		/// wait on it as the sign that the fight is over.
		/// </summary>
		static bool LoseDialogShown()
		{
			LooseDialog dialog = Object.FindObjectOfType<LooseDialog>();
			return dialog != null && dialog.gameObject.activeInHierarchy;
		}

		[Fact]
		public void TheEnemyViewMarksTheEnemiesTheArmyWouldKillAndTheAttackIsAvailable()
		{
			GameplayTestSteps.StartLevelPastTutorials(1);
			Assert.True(GameplayTestSteps.WaitForPlay());
			Assert.True(GameplayTestSteps.Click(GameplayScene.WatchEnemyButton));
			// With the enemy view open, the hint must report that the army kills every enemy, and
			// every occupied enemy cell must show its killHint object.
			var hint = (AttackHelperHint)GameplayTestSteps.Field(GameplayScene.Game, "attackHelperHint");
			Assert.True(hint.AllEnemiesKilled);
			for (int col = 0; col < GameplayScene.EnemyField.Cols; col++)
				for (int row = 0; row < GameplayScene.EnemyField.Rows; row++)
				{
					EnemyUnit enemy = GameplayScene.EnemyField.GetUnit(col, row);
					if (enemy != null)
						Assert.True(((Component)GameplayTestSteps.Field(enemy, "killHint")).gameObject.activeSelf);
				}
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheHelpButtonTogglesTheStrengthLabelsAndTheNextLevelStartsWithThem()
		{
			GameplayTestSteps.StartLevelPastTutorials(3);
			Assert.True(GameplayTestSteps.WaitForPlay());
			Assert.True(GameplayTestSteps.FindDrag(true, false, out int row, out int cols));
			GameplayTestSteps.DragRow(row, cols);
			Assert.True(GameplayTestSteps.Click(GameplayScene.HelpButton));
			Assert.True(PlayerParams.ShowHelp);
			// Only units with an attack value above 1 are collected, since the test expects labels
			// only on them. The scan covers a fixed 8 columns by 3 lines.
			var strong = new List<PlayerUnit>();
			for (int col = 0; col < 8; col++)
				for (int line = 0; line < 3; line++)
					if (GameplayScene.PlayerField.GetUnit(col, line) is PlayerUnit unit && unit.GetAttackValue() > 1)
						strong.Add(unit);
			Assert.NotEmpty(strong);
			Assert.All(strong, unit => Assert.True(((Component)GameplayTestSteps.Field(unit, "attackValueSprite")).gameObject.activeSelf));
			Assert.True(GameplayTestSteps.Click(GameplayScene.HelpButton));
			Assert.False(PlayerParams.ShowHelp);
			Assert.All(strong, unit => Assert.False(((Component)GameplayTestSteps.Field(unit, "attackValueSprite")).gameObject.activeSelf));

			// A third click turns help back on. Save, Engine.Reset and ResetGameStatics then
			// imitate a new start of the game on the same data path, so helpActive can only come
			// from the saved setting.
			GameplayTestSteps.Click(GameplayScene.HelpButton);
			PlayerPrefs.Save();
			Engine.Reset();
			ResetGameStatics();
			GameplayTestSteps.StartLevelPastTutorials(3);
			Assert.True((bool)GameplayTestSteps.Field(GameplayScene.PlayerField, "helpActive"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheViewSwitchesBetweenTheOwnAndTheEnemyArmy()
		{
			GameplayTestSteps.StartLevelPastTutorials(3);
			Assert.True(GameplayTestSteps.WaitForPlay());
			// The camera's X on the player's field is recorded first. Returning must restore it
			// exactly, since Assert.Equal on floats has no tolerance here. Each switch is given 30
			// steps to move the camera.
			float playerFieldX = GameplayScene.CameraRig.transform.position.x;
			Assert.True(GameplayTestSteps.Click(GameplayScene.WatchEnemyButton));
			Engine.Step(30);
			Assert.True(GameplayScene.CameraRig.transform.position.x >= GameplayScene.EnemyField.transform.position.x);
			Assert.True(GameplayScene.WatchPlayerButton.gameObject.activeSelf);
			Assert.True(GameplayScene.Boosters[Game.Base.Boosters.BoosterType.LIGHTING].gameObject.activeInHierarchy);
			Assert.True(GameplayTestSteps.Click(GameplayScene.WatchPlayerButton));
			Engine.Step(30);
			Assert.Equal(playerFieldX, GameplayScene.CameraRig.transform.position.x);
			Assert.True(GameplayScene.WatchEnemyButton.gameObject.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheAttackFightsRowByRowDamagesWallsKillsAndScoresTheUnusedMoves()
		{
			GameplayTestSteps.StartLevelPastTutorials(3);
			Assert.True(GameplayTestSteps.WaitForPlay());
			List<UnitData> enemies = Enemies();
			// Attack values are copied before the attack so that, by index, a wall's lowered value
			// can be compared with its start. For example, a wall at 4 that ends at 2 satisfies
			// the check.
			var strength = enemies.ConvertAll(enemy => enemy.AttackValue);
			Assert.True(GameplayTestSteps.Click(GameplayScene.AttackButton));
			// Right after the click the score already counts five unused moves. With
			// scoresForUnusedMove at 100, that is 500. The strictly greater score checked at the
			// end must therefore come from the fight itself.
			Assert.Equal(5 * ConfigLoader.GetGameSettingsConfig().scoresForUnusedMove, ScoresManager.Scores);
			Assert.True(Engine.RunUntil(() => GameplayScene.MovesText.text == "0", 3));
			Assert.True(Engine.RunUntil(LoseDialogShown, 120));
			Assert.Equal(0, GameplayTestSteps.Model.UnitsLeft);
			Assert.Contains(enemies, enemy => !enemy.IsAlive());
			Assert.Contains(enemies, enemy => enemy is WallUnitData && enemy.AttackValue < strength[enemies.IndexOf(enemy)]);
			Assert.True(ScoresManager.Scores > 5 * ConfigLoader.GetGameSettingsConfig().scoresForUnusedMove);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheSpeedButtonCyclesTheAttackSpeedAndKeepsIt()
		{
			GameplayTestSteps.StartLevelPastTutorials(3);
			Assert.True(GameplayTestSteps.WaitForPlay());
			GameplayTestSteps.Click(GameplayScene.AttackButton);
			// The speed button becomes enabled only once the attack has begun.
			Assert.True(Engine.RunUntil(() => GameplayScene.SpeedButton.enabled, 5));
			// Each click moves to the next speed in the order 1.5, 2.5, 1, 1.5. Time.timeScale and
			// the attack_speed pref must both equal it; the default of 0 makes a missing key fail.
			// When the fight ends, only timeScale is checked, and it must be back at 1.
			foreach (float speed in new[] { 1.5f, 2.5f, 1f, 1.5f })
			{
				Assert.True(GameplayTestSteps.Click(GameplayScene.SpeedButton));
				Assert.Equal(speed, Time.timeScale);
				Assert.Equal(speed, PlayerPrefs.GetFloat("attack_speed", 0f));
			}
			Assert.True(Engine.RunUntil(LoseDialogShown, 120));
			Assert.Equal(1f, Time.timeScale);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheScoreBarFillsAndLightsItsStarsAsTheScoreGrows()
		{
			GameplayTestSteps.StartLevelPastTutorials(1);
			Assert.True(GameplayTestSteps.WaitForPlay());
			var stars = new List<Image>();
			// The bar's private star1..star3 images are read by name. None may show the filled
			// sprite before the attack.
			for (int i = 1; i <= 3; i++)
				stars.Add((Image)GameplayTestSteps.Field(GameplayScene.ScoresBar, "star" + i));
			Sprite full = (Sprite)GameplayTestSteps.Field(GameplayScene.ScoresBar, "filledStarImage");
			Assert.DoesNotContain(stars, star => star.sprite == full);
			GameplayTestSteps.Click(GameplayScene.AttackButton);
			Image fill = (Image)GameplayTestSteps.Field(GameplayScene.ScoresBar, "fillImage");
			// Once the fill reaches half, the second star must light within the next limit. The
			// first must already be lit and the third must not.
			Assert.True(Engine.RunUntil(() => fill.fillAmount >= 0.5f, 10));
			Assert.True(Engine.RunUntil(() => stars[1].sprite == full, 1));
			Assert.Same(full, stars[0].sprite);
			Assert.NotSame(full, stars[2].sprite);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
