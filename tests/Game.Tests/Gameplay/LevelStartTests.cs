/*
 * Each test starts level 3 through the map-like helper and checks what the start sets up. That
 * covers the life spent, both armies matching the config, the camera pan, the wave banner, the
 * move count, the music and attack sounds, and the attempt counter. Expected values come from
 * LevelData's current config, so the checks follow whatever level 3's config holds.
 */
using System.Linq;
using Game.Base;
using Game.Base.Configs;
using UnityEngine;
using Xunit;

namespace Gameplay
{
	// G1, G22, G23: a level started from the map — its armies, pan, banner, music and the attempts counted.
	public class LevelStartTests : GameTest
	{
		[Fact]
		public void LevelStartSpendsALifeBuildsBothArmiesPansToThePlayerAndTurnsInputOn()
		{
			// Read before the start, so the test can see that starting the level costs exactly one
			// life.
			int lives = PlayerParams.Energie;
			GameplayTestSteps.StartLevelPastTutorials(3);
			Assert.Equal(lives - 1, PlayerParams.Energie);
			LevelConfig config = LevelData.GetCurrent.LevelConfig;
			for (int col = 0; col < 8; col++)
				for (int row = 0; row < 3; row++)
				{
					// playerCells is indexed [col][row]. The colour is compared only where the
					// config names one; a NONE cell's colour is not checked.
					PlayerCell cell = config.rounds[0].playerCells[col][row];
					Assert.Equal(cell.unitLevel, GameplayTestSteps.Model.GetUnitData(col, row).Level);
					if (cell.unitColor != Game.Base.Units.PlayerUnitData.Color.NONE)
						Assert.Equal(cell.unitColor, GameplayTestSteps.Model.GetUnitData(col, row).color);
				}
			// The expected count is the number of cells in all config rows that hold a unit.
			Assert.Equal(config.enemyField.Sum(row => row.Count(cell => cell.unitData != null)), GameplayTestSteps.EnemyModel.UnitsCount);
			// Right after the start the camera sits to the right of the enemy field. Once play
			// begins it has moved to the left of it.
			Assert.True(GameplayScene.CameraRig.transform.position.x > GameplayScene.EnemyField.transform.position.x);
			Assert.False(GameplayScene.WaveImage.gameObject.activeSelf);
			// No banner at first; it must show within 5 seconds and read wave 1 of 1.
			Assert.True(Engine.RunUntil(() => GameplayScene.WaveImage.gameObject.activeSelf, 5));
			Assert.Equal("1/1", GameplayScene.WaveNumText.text);
			Assert.True(GameplayTestSteps.WaitForPlay());
			Assert.True(GameplayScene.CameraRig.transform.position.x < GameplayScene.EnemyField.transform.position.x);
			Assert.Equal(config.rounds[0].moves.ToString(), GameplayScene.MovesText.text);
			Assert.Empty(Engine.Exceptions);
		}

		/// <summary>
		/// Matches on a name prefix, so any clip whose name begins with the given text counts as
		/// played.
		/// </summary>
		static bool Played(string clip) =>
			AudioManager.Instance.GetComponents<AudioSource>().Any(source => source.clip != null && source.clip.name.StartsWith(clip));

		[Fact]
		public void TheLevelPlaysItsMusicAndTheAttackItsSoundsEachStrikeTheUnitsOwn()
		{
			GameplayTestSteps.StartLevelPastTutorials(3);
			Assert.True(GameplayTestSteps.WaitForPlay());
			// The music source is read through reflection, so the test can check its clip before
			// and after the attack.
			var music = (AudioSource)GameplayTestSteps.Field(AudioManager.Instance, "musicSource");
			Assert.Equal("matching", music.clip.name);
			Assert.True(music.isPlaying);
			GameplayTestSteps.Click(GameplayScene.AttackButton);
			Assert.Equal("attack", music.clip.name);
			Assert.True(music.isPlaying);
			Assert.True(Played("attack_start"));
			// A strike plays the striking units' own sounds: the knight's sword and the orc's axe.
			Assert.True(Engine.RunUntil(() => Played("knight_sword") && Played("orc_axe_attack"), 30));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheFirstMoveOnTheNewestLevelCountsOneAttempt()
		{
			// Setting the available level to 3 makes level 3 the newest one.
			PlayerParams.AvailableLevelNum = 3;
			GameplayTestSteps.StartLevelPastTutorials(3);
			Assert.True(GameplayTestSteps.WaitForPlay());
			Assert.Equal(0, PlayerParams.GetTriesNum(3));
			for (int moves = 0; moves < 2; moves++)
			{
				Assert.True(GameplayTestSteps.FindDrag(false, false, out int row, out int cols));
				GameplayTestSteps.DragRow(row, cols);
				// Still 1 after the second move: only the first move counts as an attempt.
				Assert.Equal(1, PlayerParams.GetTriesNum(3));
			}
			Assert.Empty(Engine.Exceptions);
		}
	}
}
