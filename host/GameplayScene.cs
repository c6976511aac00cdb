// The engine's part for the "gameplay_scene" (no scene files here): builds its root objects with the game's own
// classes and wires every link the code dereferences — the GameController with its six controllers, the main camera
// (tk2dCamera, SmoothDrag), the UI canvas on the UICamera with its buttons, panels, texts, booster buttons, progress
// bar and speed buttons, the input panel and an EventSystem — all under an inactive root, switched on at the end so
// every link exists before Awake.
using System;
using System.Collections.Generic;
using System.Reflection;
using Game.Base.Boosters;
using Game.Controllers;
using Game.UI;
using Game.UI.GameplayUI;
using Game.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Gameplay
{
	/// <summary>
	/// Builds the gameplay scene in code and exposes its parts through static properties. The
	/// properties keep pointing at the most recent build until Build runs again.
	/// </summary>
	public static class GameplayScene
	{
		/// <summary>
		/// Cell spacing shared by the player and enemy fields here and by LevelEditor's
		/// EditorField, so editor layouts and game layouts line up.
		/// </summary>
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
		/// <summary>
		/// Booster buttons by type from the last Build. The dictionary is static, so it outlives a
		/// scene and is cleared at the start of each Build.
		/// </summary>
		public static readonly Dictionary<BoosterType, BoosterButton> Boosters = new Dictionary<BoosterType, BoosterButton>();

		public static void Build()
		{
			var root = new GameObject("gameplay_scene");
			// The root stays inactive while it is built, so no component's Awake or OnEnable runs
			// before all of its reflected links are in place.
			root.SetActive(false);
			// The gameplay scene can be loaded by name more than once. Without this, buttons from
			// an earlier build would stay in the dictionary.
			Boosters.Clear();

			var cameraObject = Node(root.transform, "Main Camera", false);
			cameraObject.tag = "MainCamera";
			cameraObject.transform.position = new Vector3(540f, -220f, -1000f);
			cameraObject.AddComponent<Camera>().orthographicSize = 540f;
			cameraObject.AddComponent<tk2dCamera>();
			CameraRig = cameraObject.AddComponent<CameraController>();
			var smoothDrag = cameraObject.AddComponent<SmoothDrag>();
			// CameraController's link to SmoothDrag is set by reflection, because it is the same
			// component added two lines above on the same object.
			Set(CameraRig, "startMoveSpeed", 2000f);
			Set(CameraRig, "smoothDrag", smoothDrag);

			var uiCamera = Node(root.transform, "UICamera", false).AddComponent<Camera>();
			Node(root.transform, "EventSystem", false).AddComponent<EventSystem>();

			PlayerField = Node(root.transform, "PlayerField", false).AddComponent<PlayerFieldController>();
			EnemyField = Node(root.transform, "EnemyField", false).AddComponent<EnemyFieldController>();
			EnemyField.transform.position = new Vector3(1200f, 0f, 0f);
			// Both fields get the same spacing and row z offset. Set walks base types, so fields
			// declared on FieldController are found through either subclass.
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
			// InputPanel is created under the canvas, after smoothDrag; linking it here still
			// lands before any Awake, because the root is still inactive.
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
			// Four player-side boosters go into the player panel and four enemy-side ones into the
			// enemy panel. Each is keyed by its type, so a repeated type would replace the earlier
			// button.
			foreach (BoosterType type in new[] { BoosterType.TRAINING, BoosterType.COLORING, BoosterType.UNION, BoosterType.CLEANSE })
				Boosters[type] = NewBoosterButton(playerBoosters.gameObject, type);
			foreach (BoosterType type in new[] { BoosterType.LIGHTING, BoosterType.METEORS, BoosterType.FREEZE, BoosterType.STUN })
				Boosters[type] = NewBoosterButton(enemyBoosters.gameObject, type);
			// The undo button is built by hand rather than through Add, so that its UndoButton
			// component and its Image share one object.
			var undoImage = Node(canvas.transform, "UndoButton", true).AddComponent<Image>();
			UndoButton = undoImage.gameObject.AddComponent<UndoButton>();
			// With its target graphic set, the button's colour transitions act on this image.
			UndoButton.targetGraphic = undoImage;
			Set(UndoButton, "adIcon", Add<Image>(undoImage.gameObject, "AdIcon"));
			Set(UndoButton, "iconImage", Add<Image>(undoImage.gameObject, "Icon"));
			SettingsButton = Add<Button>(canvas, "SettingsButton");
			var movesImage = Add<Image>(canvas, "MovesImage");
			MovesText = Add<Text>(movesImage.gameObject, "MovesText");
			WaveImage = Add<Image>(canvas, "WaveImage");
			WaveImage.rectTransform.anchoredPosition = new Vector2(1200f, 0f);
			// The wave banner is moved to x 1200 and starts hidden.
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
			// Copies the dictionary's current values into a new array, so later changes to
			// Boosters do not reach the UIController.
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

			// GameController is linked last, after every controller it refers to has been built
			// and wired.
			Game = Node(root.transform, "GameController", false).AddComponent<GameController>();
			Set(Game, "playerFieldController", PlayerField);
			Set(Game, "enemyFieldController", EnemyField);
			Set(Game, "uiController", UI);
			Set(Game, "cameraController", CameraRig);
			Set(Game, "inputController", InputPanel);
			Set(Game, "locationGraphicesController", location);
			// Activating the root wakes every component under it at once, with all links already
			// set.
			root.SetActive(true);
		}

		/// <summary>
		/// Builds one booster button, named after the type's enum name plus "Button", for example
		/// TRAININGButton. The Checked image starts disabled and the Lock object starts inactive.
		/// Count, Plus and CountText sit in their own child node.
		/// </summary>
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

		/// <summary>
		/// Builds the scores bar with an empty 400 by 40 fill. The loop fills the fields named
		/// star1 to star3 and star1Particles to star3Particles; each star starts with the
		/// empty-star sprite, and the full-star sprite is kept in filledStarImage. The border
		/// particle helper is linked to the bar last.
		/// </summary>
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

		/// <summary>
		/// Gives a panel a Text child and hides the panel. The panel is still returned, so the
		/// caller can link it while it is hidden.
		/// </summary>
		static Image WithText(Image image)
		{
			Add<Text>(image.gameObject, "Text");
			image.gameObject.SetActive(false);
			return image;
		}

		/// <summary>
		/// UI nodes get their RectTransform before they are parented. Parenting with
		/// worldPositionStays false keeps the node's local values as they were set, not the
		/// parent's offset.
		/// </summary>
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
			// A UI node already carries a RectTransform from Node, so Add<RectTransform> returns
			// that one. Every other type is added new.
			return node.GetComponent<T>() ?? node.AddComponent<T>();
		}

		/// <summary>
		/// GetField does not return private fields declared on base classes. The loop therefore
		/// looks in each type from the runtime type upward, with DeclaredOnly, and sets the first
		/// match.
		/// </summary>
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
			// When no type in the chain declares the field, it throws with the runtime type's name
			// and the field name, instead of silently skipping the link.
			throw new MissingFieldException(target.GetType().Name, field);
		}
	}
}
