// The engine's part for the "gameplay_scene" (no scene files here): builds its root objects with the game's own
// classes and wires every link the code dereferences — the GameController with its six controllers, the main camera
// (tk2dCamera, SmoothDrag), the UI canvas on the UICamera with its buttons, panels, texts, booster buttons, progress
// bar and speed buttons, the input panel and an EventSystem — all under an inactive root, switched on at the end so
// every link exists before Awake. Also the level start as the map does it and the player's input on the field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Game;
using Game.Base;
using Game.Base.Boosters;
using Game.Base.Configs;
using Game.Base.Units;
using Game.Controllers;
using Game.UI;
using Game.UI.GameplayUI;
using Game.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Gameplay
{
	public static class GameplayScene
	{
		public const float SpacingHorizontal = 120f, SpacingVertical = 110f;

		public static GameController Game { get; private set; }
		public static PlayerFieldController PlayerField { get; private set; }
		public static EnemyFieldController EnemyField { get; private set; }
		public static UIController UI { get; private set; }
		public static CameraController CameraRig { get; private set; }
		public static InputController InputPanel { get; private set; }
		public static Button AttackButton { get; private set; }
		public static Button WatchEnemyButton { get; private set; }
		public static Button WatchPlayerButton { get; private set; }
		public static Button HelpButton { get; private set; }
		public static Button SettingsButton { get; private set; }
		public static Button SpeedButton { get; private set; }
		public static UndoButton UndoButton { get; private set; }
		public static Text MovesText { get; private set; }
		public static Text WaveNumText { get; private set; }
		public static Image WaveImage { get; private set; }
		public static ProgressBar ScoresBar { get; private set; }
		public static readonly Dictionary<BoosterType, BoosterButton> Boosters = new Dictionary<BoosterType, BoosterButton>();

		/// <summary>The board model the player field controller plays on.</summary>
		public static PlayerField Model => (PlayerField)Field(PlayerField, "fieldModel");

		public static EnemyField EnemyModel => (EnemyField)Field(EnemyField, "fieldModel");

		public static void Build()
		{
			var root = new GameObject("gameplay_scene");
			root.SetActive(false);
			Boosters.Clear();

			var cameraObject = Node(root.transform, "Main Camera", false);
			cameraObject.tag = "MainCamera";
			cameraObject.transform.position = new Vector3(540f, -220f, -1000f);
			cameraObject.AddComponent<Camera>().orthographicSize = 540f;
			cameraObject.AddComponent<tk2dCamera>();
			CameraRig = cameraObject.AddComponent<CameraController>();
			var smoothDrag = cameraObject.AddComponent<SmoothDrag>();
			Set(CameraRig, "startMoveSpeed", 2000f);
			Set(CameraRig, "smoothDrag", smoothDrag);

			var uiCamera = Node(root.transform, "UICamera", false).AddComponent<Camera>();
			Node(root.transform, "EventSystem", false).AddComponent<EventSystem>();

			PlayerField = Node(root.transform, "PlayerField", false).AddComponent<PlayerFieldController>();
			EnemyField = Node(root.transform, "EnemyField", false).AddComponent<EnemyFieldController>();
			EnemyField.transform.position = new Vector3(1200f, 0f, 0f);
			foreach (FieldController field in new FieldController[] { PlayerField, EnemyField })
			{
				Set(field, "spacingHorizontal", SpacingHorizontal);
				Set(field, "spacingVertical", SpacingVertical);
				Set(field, "zOffsetOnRow", -1f);
			}
			var location = Node(root.transform, "Location", false).AddComponent<LocationGraphicsController>();

			// The UI canvas, drawn by the UICamera; the input panel covers the screen under the buttons.
			var canvas = Node(root.transform, "UI", true);
			canvas.AddComponent<Canvas>().worldCamera = uiCamera;
			canvas.AddComponent<Animator>();
			InputPanel = Add<InputController>(canvas, "InputPanel");
			Set(smoothDrag, "inputController", InputPanel);
			Set(smoothDrag, "dragX", true);
			Set(smoothDrag, "inverse", true);
			Set(smoothDrag, "inertia", 0.9f);
			var lowerUI = Add<CanvasGroup>(canvas, "LowerUI");
			lowerUI.GetComponent<RectTransform>().sizeDelta = new Vector2(1920f, 200f);
			AttackButton = Add<Button>(lowerUI.gameObject, "AttackButton");
			WatchEnemyButton = Add<Button>(lowerUI.gameObject, "WatchEnemyButton");
			WatchPlayerButton = Add<Button>(lowerUI.gameObject, "WatchPlayerButton");
			HelpButton = Add<Button>(lowerUI.gameObject, "HelpButton");
			var playerBoosters = Add<CanvasRenderer>(lowerUI.gameObject, "PlayerBoostersPanel");
			var enemyBoosters = Add<CanvasRenderer>(lowerUI.gameObject, "EnemyBoostersPanel");
			foreach (BoosterType type in new[] { BoosterType.TRAINING, BoosterType.COLORING, BoosterType.UNION, BoosterType.CLEANSE })
				Boosters[type] = NewBoosterButton(playerBoosters.gameObject, type);
			foreach (BoosterType type in new[] { BoosterType.LIGHTING, BoosterType.METEORS, BoosterType.FREEZE, BoosterType.STUN })
				Boosters[type] = NewBoosterButton(enemyBoosters.gameObject, type);
			var undoImage = Node(canvas.transform, "UndoButton", true).AddComponent<Image>();
			UndoButton = undoImage.gameObject.AddComponent<UndoButton>();
			UndoButton.targetGraphic = undoImage;
			Set(UndoButton, "adIcon", Add<Image>(undoImage.gameObject, "AdIcon"));
			Set(UndoButton, "iconImage", Add<Image>(undoImage.gameObject, "Icon"));
			SettingsButton = Add<Button>(canvas, "SettingsButton");
			var movesImage = Add<Image>(canvas, "MovesImage");
			MovesText = Add<Text>(movesImage.gameObject, "MovesText");
			WaveImage = Add<Image>(canvas, "WaveImage");
			WaveImage.rectTransform.anchoredPosition = new Vector2(1200f, 0f);
			WaveImage.gameObject.SetActive(false);
			WaveNumText = Add<Text>(Add<Image>(canvas, "WaveNumImage").gameObject, "WaveNumText");
			var speedButtons = Add<RectTransform>(canvas, "SpeedButtons");
			speedButtons.sizeDelta = new Vector2(200f, 100f);
			SpeedButton = Add<Button>(speedButtons.gameObject, "SpeedButton");
			var speedArrow = Add<ArrowHint>(speedButtons.gameObject, "SpeedArrow");
			speedArrow.gameObject.SetActive(false);
			ScoresBar = NewProgressBar(canvas);

			UI = canvas.AddComponent<UIController>();
			Set(UI, "helpButton", HelpButton);
			Set(UI, "attackButton", AttackButton);
			Set(UI, "watchEnemyArmyButton", WatchEnemyButton);
			Set(UI, "watchPlayerArmyButton", WatchPlayerButton);
			Set(UI, "movesCountText", MovesText);
			Set(UI, "movesBlinkText", Add<Text>(movesImage.gameObject, "MovesBlinkText"));
			Set(UI, "settingsButton", SettingsButton);
			Set(UI, "undoButton", UndoButton);
			Set(UI, "boosterButtons", new List<BoosterButton>(Boosters.Values).ToArray());
			Set(UI, "enemyBoostersPanel", enemyBoosters);
			Set(UI, "playerBoostersPanel", playerBoosters);
			Set(UI, "ProgressBarFiller", ScoresBar);
			Set(UI, "waveImage", WaveImage);
			Set(UI, "waveText", Add<Text>(WaveImage.gameObject, "WaveText"));
			Set(UI, "lowerUI", lowerUI);
			Set(UI, "inputController", InputPanel);
			Set(UI, "boosterDescriptionObject", WithText(Add<Image>(canvas, "BoosterDescription")));
			Set(UI, "x2SpeedButton", SpeedButton);
			Set(UI, "speedHintObject", WithText(Add<Image>(canvas, "SpeedHint")));
			Set(UI, "speedButtonsParent", speedButtons);
			Set(UI, "waveNumText", WaveNumText);
			Set(UI, "speedArrowHint", speedArrow);

			Game = Node(root.transform, "GameController", false).AddComponent<GameController>();
			Set(Game, "playerFieldController", PlayerField);
			Set(Game, "enemyFieldController", EnemyField);
			Set(Game, "uiController", UI);
			Set(Game, "cameraController", CameraRig);
			Set(Game, "inputController", InputPanel);
			Set(Game, "locationGraphicesController", location);
			root.SetActive(true);
		}

		static BoosterButton NewBoosterButton(GameObject panel, BoosterType type)
		{
			var image = Add<Image>(panel, type + "Button");
			var booster = image.gameObject.AddComponent<BoosterButton>();
			Set(booster, "button", image.gameObject.AddComponent<Button>());
			var toggle = Add<Image>(image.gameObject, "Checked");
			toggle.enabled = false;
			Set(booster, "toggleGraphics", toggle);
			Set(booster, "boosterType", type);
			var count = Node(image.transform, "Count", true);
			Set(booster, "plusImage", Add<Image>(count, "Plus"));
			Set(booster, "countText", Add<Text>(count, "CountText"));
			var lockImage = Add<Image>(image.gameObject, "Lock");
			lockImage.gameObject.SetActive(false);
			Set(booster, "lockImage", lockImage);
			Set(booster, "boosterImage", image);
			Set(booster, "grayscaleMaterial", Resources.Load<Material>("Materials/SpritesGrayscale"));
			return booster;
		}

		static ProgressBar NewProgressBar(GameObject canvas)
		{
			var bar = Add<ProgressBar>(canvas, "ScoresBar");
			var fill = Add<Image>(bar.gameObject, "Fill");
			fill.rectTransform.sizeDelta = new Vector2(400f, 40f);
			fill.fillAmount = 0f;
			Set(bar, "fillImage", fill);
			Set(bar, "fillSpeed", 0.5f);
			Set(bar, "filledStarImage", Resources.Load<Sprite>("Sprites/star_full"));
			for (int i = 1; i <= 3; i++)
			{
				var star = Add<Image>(bar.gameObject, "Star" + i);
				star.sprite = Resources.Load<Sprite>("Sprites/star_empty");
				Set(bar, "star" + i, star);
				Set(bar, "star" + i + "Particles", Add<ParticleSystem>(star.gameObject, "Particles"));
			}
			Set(bar, "center", Node(bar.transform, "Center", true).transform);
			var border = Add<ProgressBarParticles>(bar.gameObject, "BorderParticles");
			Set(border, "borderParticles", Add<ParticleSystem>(border.gameObject, "Border"));
			Set(border, "dotsParticles", Add<ParticleSystem>(border.gameObject, "Dots"));
			Set(border, "referenceImageSize", 40f);
			Set(bar, "borderParticles", border);
			Set(bar, "borderImage", Add<Image>(bar.gameObject, "Border"));
			return bar;
		}

		static Image WithText(Image image)
		{
			Add<Text>(image.gameObject, "Text");
			image.gameObject.SetActive(false);
			return image;
		}

		static GameObject Node(Transform parent, string name, bool ui)
		{
			var node = new GameObject(name);
			if (ui)
				node.AddComponent<RectTransform>();
			node.transform.SetParent(parent, false);
			return node;
		}

		static T Add<T>(GameObject parent, string name) where T : Component
		{
			GameObject node = Node(parent.transform, name, true);
			return node.GetComponent<T>() ?? node.AddComponent<T>();
		}

		public static void Set(object target, string field, object value)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (info != null)
				{
					info.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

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
			Engine.SceneBuilders["gameplay_scene"] = Build;
			if (!File.Exists(Path.Combine(Application.persistentDataPath, "Levels", "1.xml")))
				PutConfigsInPlace();
			if (Preloader.Instance == null)
				FirstScene.BuildPreloader();
			PlayerParams.FinalLevelLoaded = true;
			PlayerParams.LastLoadedLevelNum = level;
			LevelData.SetCurrent(ConfigLoader.LoadFinalLevelConfig(level.ToString()), startupBoosters);
			ScenesNavigator.GoToGameplayeScene();
			if (!Engine.RunUntil(() => Game != null && PlayerField != null && Field(PlayerField, "fieldModel") != null, 10))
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
			var lowerUI = (CanvasGroup)Field(UI, "lowerUI");
			return Engine.RunUntil(() => !WaveImage.gameObject.activeSelf && InputPanel.Enabled && lowerUI.interactable && !PlayerField.MovementPlaying
				&& (!(bool)Field(PlayerField, "dragBlocked") || !(bool)Field(PlayerField, "fieldActive")), maxSeconds);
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
			return Drag(CellOnScreen(PlayerField, fromCol, row), CellOnScreen(PlayerField, fromCol + cols, row), Math.Abs(cols));
		}

		/// <summary>Drags a column of the player field by whole rows (positive: downwards), then lets the moves play.</summary>
		public static bool DragColumn(int col, int rows, int fromRow = 1)
		{
			return Drag(CellOnScreen(PlayerField, col, fromRow), CellOnScreen(PlayerField, col, fromRow + rows), Math.Abs(rows));
		}

		static bool Drag(Vector2 from, Vector2 to, int cells)
		{
			bool dragged = EventSystem.Drag(InputPanel.gameObject, from, to, 4 * Math.Max(1, cells));
			Engine.RunUntil(() => !PlayerField.MovementPlaying, 20);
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
			return EventSystem.Drag(InputPanel.gameObject, position, position, 1);
		}

		/// <summary>Taps a UI button as the player would, then runs one frame.</summary>
		public static bool Click(Component button)
		{
			bool clicked = EventSystem.Click(button.gameObject);
			Engine.Step();
			return clicked;
		}
	}
}
