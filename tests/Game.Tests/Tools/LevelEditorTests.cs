/*
 * Exercises EditorField on level 17. It loads the level and adds a second round built from a
 * mostly empty PlayerCell grid. It then turns one enemy into a boss, adds and inserts enemy cells,
 * and reads the rounds and enemy rows back against what was loaded or built. The second test runs
 * LevelEditor on each shipped level and compares the XML serialized from the shipped and written
 * loads.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssetsMatchWarriorsEditor.Behaviours;
using Game.Base;
using Game.Base.Configs;
using Game.Base.Units;
using MatchWarriorsEditor;
using UnityEngine;
using Xunit;

namespace Tools
{
	// T4: the level editor's part done through EditorField's public API (the field and views the host's editor start
	// builds): load a level, edit it, read it back.
	public class LevelEditorTests : GameTest
	{
		[Fact]
		public void BuildsALevelFromItsConfigAndReadsTheEditedLevelBack()
		{
			// Level 17: one round, enemy rows [simple, simple], [red magic wall, simple, simple], [simple, simple].
			LevelConfig config = ConfigLoader.LoadLevelConfig("17");
			// The field is built before Initialize loads the config into it.
			EditorField field = LevelEditor.BuildField();
			field.Initialize(config);
			Assert.False(field.NightField());
			Assert.False(field.BossLevel());

			// An 8 by 3 grid filled at only three cells; the rest keep default values, whose
			// initialized flag is false.
			var cells = new PlayerCell[8][];
			for (int col = 0; col < 8; col++)
				cells[col] = new PlayerCell[3];
			cells[0][0] = new PlayerCell(0, 0, PlayerFieldUnitType.PLAYER_UNIT, new[] { CellType.PETRIFICATION_LEVEL2, CellType.MIST }, PlayerUnitData.Color.RED, 3);
			cells[4][1] = new PlayerCell(4, 1, PlayerFieldUnitType.BLOCKER_UNIT);
			cells[7][2] = new PlayerCell(7, 2, PlayerFieldUnitType.PLAYER_UNIT, new[] { CellType.MATCHING_BLOCKER }, PlayerUnitData.Color.BLUE, 2);
			field.AddRound(new RoundParams { moves = 4, playerCells = cells });
			// Selecting the new round (index 1) makes the Moves setter apply to it, so round 1
			// reads back 9 moves, not the 4 it was added with.
			field.SelectRound(1);
			field.Moves = 9;

			EditorEnemyUnit[] enemies = field.GetComponentsInChildren<EditorEnemyUnit>();
			// 7 matches the level's enemy rows of 2, 3 and 2, the wall cell included.
			Assert.Equal(7, enemies.Length);
			enemies[6].ChangeUnitType(EditorUnitType.BOSS_ORC);
			field.AddToRow(0);
			field.InsertCell(1, 3);

			// Neither flag was set on the loaded level; both must follow from the edits.
			Assert.True(field.NightField());
			Assert.True(field.BossLevel());

			List<RoundParams> rounds = field.GetRounds();
			Assert.Equal(2, rounds.Count);
			Assert.Equal(new[] { config.rounds[0].moves, 9 }, rounds.Select(round => round.moves));
			for (int col = 0; col < 8; col++)
			{
				for (int row = 0; row < 3; row++)
				{
					AssertCell(config.rounds[0].playerCells[col][row], rounds[0].playerCells[col][row]);
					// Unfilled cells are expected back as plain player-unit cells; for example,
					// [1][1] becomes PlayerCell(1, 1, PLAYER_UNIT).
					PlayerCell built = cells[col][row].initialized ? cells[col][row] : new PlayerCell(col, row, PlayerFieldUnitType.PLAYER_UNIT);
					AssertCell(built, rounds[1].playerCells[col][row]);
				}
			}

			List<EnemyCell>[] enemyRows = field.GetEnemyFieldData();
			List<EnemyCell>[] loaded = config.enemyField;
			// Each row now holds 3 cells: rows 0 and 2 gained one each, and row 1 was already 3.
			Assert.Equal(new[] { 3, 3, 3 }, enemyRows.Select(row => row.Count));
			// Assert.Same shows that untouched cells keep the very unitData objects loaded, not
			// equal copies.
			Assert.Same(loaded[0][0].unitData, enemyRows[0][0].unitData);
			Assert.Same(loaded[0][1].unitData, enemyRows[0][1].unitData);
			Assert.IsType<SimpleEnemyUnitData>(enemyRows[0][2].unitData);
			Assert.Null(enemyRows[1][0].unitData);
			Assert.Equal(CellType.MAGIC_WALL_RED, enemyRows[1][0].cellType);
			Assert.Same(loaded[1][1].unitData, enemyRows[1][1].unitData);
			Assert.Same(loaded[1][2].unitData, enemyRows[1][2].unitData);
			Assert.IsType<SimpleEnemyUnitData>(enemyRows[2][0].unitData);
			Assert.Same(loaded[2][0].unitData, enemyRows[2][1].unitData);
			Assert.IsType<OrcBossUnitData>(enemyRows[2][2].unitData);
			// The red wall is the only cell with a type other than NONE.
			Assert.Equal(1, enemyRows.Sum(row => row.Count(cell => cell.cellType != CellType.NONE)));
			Assert.Empty(Engine.Exceptions);
		}

		// The editor's start on every shipped level (some with empty enemy cells): what it reads back and writes where
		// the game reads final levels is the level as shipped.
		[Fact]
		public void TheEditorsStartWritesEveryShippedLevelBackAsItWas()
		{
			// Both loads pass through the same serializer, so the comparison is of the serialized
			// levels, not the raw files.
			string shipped = Path.Combine(DataPath, "shipped.xml"), written = Path.Combine(DataPath, "written.xml");
			foreach (TextAsset level in Resources.LoadAll<TextAsset>("Configs/Levels"))
			{
				// Run returns 0 when the editor's start succeeds for that level.
				Assert.Equal(0, LevelEditor.Run(level.name));
				ConfigLoader.SerializeObject(ConfigLoader.LoadLevelConfig(level.name), shipped);
				ConfigLoader.SerializeObject(ConfigLoader.LoadFinalLevelConfig(level.name), written);
				Assert.Equal(File.ReadAllText(shipped), File.ReadAllText(written));
			}
		}

		static void AssertCell(PlayerCell expected, PlayerCell actual)
		{
			// Fields are compared as one tuple so a failure shows them all; the effects are
			// compared element by element.
			Assert.Equal((expected.col, expected.row, expected.unitType, expected.unitColor, expected.unitLevel),
				(actual.col, actual.row, actual.unitType, actual.unitColor, actual.unitLevel));
			Assert.Equal(expected.cellEffects, actual.cellEffects);
		}
	}
}
