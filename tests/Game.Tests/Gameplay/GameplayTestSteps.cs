using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Game;
using Game.Base;
using Game.Base.Boosters;
using Game.Base.Configs;
using Game.Base.Units;
using Game.Controllers;
using Game.UI;
using Game.UI.Dialogs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Gameplay
{
	// Steps the gameplay tests share on top of the host's GameplayScene: the level start as the map does it, the
	// player's input on the field, waiting for a dialog and pressing its buttons.
	public static class GameplayTestSteps
	{
		/// <summary>The board model the player field controller plays on.</summary>
		public static PlayerField Model => (PlayerField)Field(GameplayScene.PlayerField, "fieldModel");

		public static EnemyField EnemyModel => (EnemyField)Field(GameplayScene.EnemyField, "fieldModel");

		public static object Field(object target, string field)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (info != null)
					return info.GetValue(target);
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		// ---- the level start, as the map does it ----

		/// <summary>
		/// Bundled configs put in place as the first map load does (the update check fails fast with no server).
		/// </summary>
		public static void PutConfigsInPlace()
		{
			bool done = false;
			Helpers.StartCoroutine(UpdateManager.Instance.CheckUpdatesConfigsOnStartup(() => done = true));
			var clock = Stopwatch.StartNew();
			while (!done && clock.Elapsed.TotalSeconds < 30)
				Engine.Step();
			if (!done)
				throw new TimeoutException("configs not in place");
		}

		/// <summary>
		/// The map's way into a level on a landscape screen: the level's config and startup boosters in LevelData,
		/// then the gameplay scene behind the preloader. Returns once the scene's Start has run.
		/// </summary>
		public static void StartLevel(int level, params BoosterType[] startupBoosters)
		{
			Screen.width = 1920;
			Screen.height = 1080;
			if (!File.Exists(Path.Combine(Application.persistentDataPath, "Levels", "1.xml")))
				PutConfigsInPlace();
			if (Preloader.Instance == null)
				FirstScene.BuildPreloader();
			PlayerParams.FinalLevelLoaded = true;
			PlayerParams.LastLoadedLevelNum = level;
			LevelData.SetCurrent(ConfigLoader.LoadFinalLevelConfig(level.ToString()), startupBoosters);
			ScenesNavigator.GoToGameplayeScene();
			if (!Engine.RunUntil(() => GameplayScene.Game != null && GameplayScene.PlayerField != null && Field(GameplayScene.PlayerField, "fieldModel") != null, 10))
				throw new TimeoutException("gameplay scene not started");
		}

		/// <summary>
		/// StartLevel for a player past the startup tutorials (tutorials off), the level's random layout replayed from
		/// a fixed seed (the game's ForceSeed), so a test sees the same board each run.
		/// </summary>
		public static void StartLevelPastTutorials(int level, int seed = 1, params BoosterType[] startupBoosters)
		{
			PlayerParams.TutorialEnabled = false;
			PlayerParams.ForceSeed = true;
			PlayerParams.PreviousRandomSeed = seed;
			StartLevel(level, startupBoosters);
		}

		/// <summary>
		/// Runs until the player may play: the opening pan (or a rebuild of the field) is over, no wave banner shows,
		/// no units move and the input and the lower UI are on.
		/// </summary>
		public static bool WaitForPlay(float maxSeconds = 20)
		{
			var lowerUI = (CanvasGroup)Field(GameplayScene.UI, "lowerUI");
			return Engine.RunUntil(() => !GameplayScene.WaveImage.gameObject.activeSelf && GameplayScene.InputPanel.Enabled && lowerUI.interactable && !GameplayScene.PlayerField.MovementPlaying
				&& (!(bool)Field(GameplayScene.PlayerField, "dragBlocked") || !(bool)Field(GameplayScene.PlayerField, "fieldActive")), maxSeconds);
		}

		// ---- the player's input ----

		/// <summary>Where a cell of a field shows on the screen through the main camera.</summary>
		public static Vector2 CellOnScreen(FieldController field, int col, int row)
		{
			Vector3 world = field.transform.TransformPoint(new Vector3((col + 1) * field.SpacingHorizontal, -(row + 1) * field.SpacingVertical));
			return Camera.main.WorldToScreenPoint(world);
		}

		/// <summary>Drags a row of the player field by whole columns (positive: to the right), then lets the moves play.</summary>
		public static bool DragRow(int row, int cols, int fromCol = 3)
		{
			return Drag(CellOnScreen(GameplayScene.PlayerField, fromCol, row), CellOnScreen(GameplayScene.PlayerField, fromCol + cols, row), Math.Abs(cols));
		}

		/// <summary>Drags a column of the player field by whole rows (positive: downwards), then lets the moves play.</summary>
		public static bool DragColumn(int col, int rows, int fromRow = 1)
		{
			return Drag(CellOnScreen(GameplayScene.PlayerField, col, fromRow), CellOnScreen(GameplayScene.PlayerField, col, fromRow + rows), Math.Abs(rows));
		}

		static bool Drag(Vector2 from, Vector2 to, int cells)
		{
			bool dragged = EventSystem.Drag(GameplayScene.InputPanel.gameObject, from, to, 4 * Math.Max(1, cells));
			Engine.RunUntil(() => !GameplayScene.PlayerField.MovementPlaying, 20);
			return dragged;
		}

		/// <summary>
		/// Looks at the board as the player does for a drag of a row (or a column) that makes (or makes no) run of
		/// three or more touching knights of one colour and level. cells is the drag in columns (negative: to the
		/// left) or rows (negative: upwards).
		/// </summary>
		public static bool FindDrag(bool makesMatch, bool column, out int line, out int cells)
		{
			int length = column ? 3 : 8;
			for (line = 0; line < (column ? 8 : 3); line++)
				for (int shift = 1; shift < length; shift++)
				{
					var grid = new PlayerUnitData[8, 3];
					for (int col = 0; col < 8; col++)
						for (int row = 0; row < 3; row++)
							if (column && col == line)
								grid[col, (row + shift) % 3] = Model.GetUnitData(col, row);
							else
								grid[!column && row == line ? (col + shift) % 8 : col, row] = Model.GetUnitData(col, row);
					cells = shift > length / 2 ? shift - length : shift;
					if (HasMatch(grid) == makesMatch)
						return true;
				}
			line = cells = 0;
			return false;
		}

		public static bool HasMatch(PlayerUnitData[,] grid)
		{
			var seen = new bool[8, 3];
			for (int col = 0; col < 8; col++)
				for (int row = 0; row < 3; row++)
				{
					PlayerUnitData unit = grid[col, row];
					if (seen[col, row] || unit == null || unit.color == PlayerUnitData.Color.NONE)
						continue;
					int count = 0;
					var open = new Stack<(int col, int row)>();
					open.Push((col, row));
					seen[col, row] = true;
					while (open.Count > 0)
					{
						var (c, r) = open.Pop();
						count++;
						foreach (var (nc, nr) in new[] { (c - 1, r), (c + 1, r), (c, r - 1), (c, r + 1) })
							if (nc >= 0 && nc < 8 && nr >= 0 && nr < 3 && !seen[nc, nr] && grid[nc, nr] != null
								&& grid[nc, nr].color == unit.color && grid[nc, nr].Level == unit.Level)
							{
								seen[nc, nr] = true;
								open.Push((nc, nr));
							}
					}
					if (count >= 3)
						return true;
				}
			return false;
		}

		/// <summary>Taps a cell of a field (a unit's description, a booster's target).</summary>
		public static bool TapCell(FieldController field, int col, int row)
		{
			Vector2 position = CellOnScreen(field, col, row);
			return EventSystem.Drag(GameplayScene.InputPanel.gameObject, position, position, 1);
		}

		/// <summary>Taps a UI button as the player would, then runs one frame.</summary>
		public static bool Click(Component button)
		{
			bool clicked = EventSystem.Click(button.gameObject);
			Engine.Step();
			return clicked;
		}

		/// <summary>After a lost wave: the next round takes the input away, then gives it back once the player may play.</summary>
		public static bool WaitForNextWave()
		{
			return Engine.RunUntil(() => !GameplayScene.InputPanel.Enabled, 120) && WaitForPlay(60);
		}

		/// <summary>The shown dialog of a type, or null.</summary>
		public static T ShownDialog<T>() where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(dialog => dialog.gameObject.activeInHierarchy);
		}

		public static T WaitForDialog<T>(float maxSeconds = 30) where T : Component
		{
			Engine.RunUntil(() => ShownDialog<T>() != null, maxSeconds);
			return ShownDialog<T>();
		}

		/// <summary>Presses a dialog's button (a serialized field of the dialog) once its show animation is over.</summary>
		public static bool Press(Component dialog, string buttonField)
		{
			Engine.Step(20);
			return Click((Button)Field(dialog, buttonField));
		}
	}
}
