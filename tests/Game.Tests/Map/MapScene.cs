// The engine's part for the "map" scene (no scene files here): builds its root objects with the game's own classes —
// the main camera (tk2dCamera, MapCameraController with its SmoothDrag, dragged through an InputController), the
// UICamera with the HUD canvas (MenuUIController and its buttons, HeartsTimer, CoinsCounter, RewardProgressBar with
// its ScoresBarBg, MapChestItem, MapQuestsItem), an EventSystem and the MapLoader that builds the location's map.
// Each root is wired while inactive, then activated: camera first, so the map finds it when MapLoader wakes.
using System;
using Game.Base.Configs;
using Game.Controllers;
using Game.UI.Menu;
using Game.Utils;
using UI.Menu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static FirstScene;

namespace Map
{
	public static class MapScene
	{
		public static MenuUIController Menu { get; private set; }
		public static MapCameraController CameraController { get; private set; }
		public static InputController DragArea { get; private set; }
		public static Button SettingsButton { get; private set; }
		public static Button HeartsPlusButton { get; private set; }
		public static Button MailButton { get; private set; }
		public static Button ShopButton { get; private set; }
		public static Button LocationsButton { get; private set; }
		public static Button UnlockLevelsButton { get; private set; }
		public static Button DailyRewardButton { get; private set; }
		public static Button QuestsButton { get; private set; }
		public static Button CoinsPlusButton { get; private set; }
		public static Text CoinsText { get; private set; }
		public static Text HeartsNumberText { get; private set; }
		public static Text HeartsTimerText { get; private set; }
		public static Text NotificationsCountText { get; private set; }
		public static Text AvailableQuestsText { get; private set; }
		public static Text ChestStarsText { get; private set; }
		public static Image ChestProgressFill { get; private set; }
		public static GameObject ChestItem { get; private set; }
		public static GameObject QuestsItem { get; private set; }

		// The location's map that MapLoader built, and its level points.
		public static Game.UI.Menu.Map Map => UnityEngine.Object.FindObjectOfType<Game.UI.Menu.Map>();
		public static MapLevelItem LevelItem(int level) => Array.Find(Map.GetComponentsInChildren<MapLevelItem>(), item => item.Level == level);

		// A part of a dialog or map object by its name (inactive parts included).
		public static GameObject Part(Component item, string name) => Array.Find(item.GetComponentsInChildren<Transform>(true), part => part.name == name).gameObject;

		// A player past the tutorial who took today's daily reward, at `level` (then Open() shows the map as is).
		public static void PlayerAt(int level)
		{
			PlayerParams.TutorialStage = 100;
			PlayerParams.AvailableLevelNum = level;
			PlayerParams.LastDailyRewardReceiveTime = DateTime.Now;
		}

		// Reaches the map as the game does: the whole start (host/Program.Run) with this scene's builder, then a second
		// of frames for the map's Start and the preloader's fade.
		public static void Open()
		{
			Engine.SceneBuilders["map"] = Build;
			Assert.Equal("map", Program.Run());
			Engine.Step(30);
		}

		// Runs frames until the game loads `scene` (again); the update check before a map load waits on real I/O, so
		// the loop runs by the clock. Then a second more for the new scene's Start and fades.
		public static bool RunUntilLoaded(string scene, double maxSeconds = 30)
		{
			bool loaded = false;
			UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onLoaded = (loadedScene, mode) => loaded |= loadedScene.name == scene;
			SceneManager.sceneLoaded += onLoaded;
			var clock = System.Diagnostics.Stopwatch.StartNew();
			while (!loaded && clock.Elapsed.TotalSeconds < maxSeconds)
				Engine.Step();
			SceneManager.sceneLoaded -= onLoaded;
			Engine.Step(30);
			return loaded;
		}

		public static void Build()
		{
			var cameraObject = Root("Main Camera");
			cameraObject.tag = "MainCamera";
			cameraObject.transform.position = new Vector3(0, 0, -10);
			cameraObject.AddComponent<Camera>().orthographicSize = Screen.height / 2f;
			cameraObject.AddComponent<tk2dCamera>();
			var smoothDrag = cameraObject.AddComponent<SmoothDrag>();
			CameraController = cameraObject.AddComponent<MapCameraController>();
			DragArea = Child<InputController>(cameraObject, "DragArea");
			Set(smoothDrag, "inertia", 0.9f);
			Set(smoothDrag, "dragX", true);
			Set(smoothDrag, "inverse", true);
			Set(smoothDrag, "inputController", DragArea);
			Set(CameraController, "smoothDrag", smoothDrag);

			var uiCameraObject = Root("UICamera");
			var uiCamera = uiCameraObject.AddComponent<Camera>();
			var canvas = Child<Canvas>(uiCameraObject, "MapUI");
			canvas.worldCamera = uiCamera;
			canvas.gameObject.AddComponent<GraphicRaycaster>();
			GameObject hud = canvas.gameObject;
			Menu = hud.AddComponent<MenuUIController>();
			SettingsButton = Child<Button>(hud, "SettingsButton");
			MailButton = Child<Button>(hud, "MailButton");
			NotificationsCountText = Child<Text>(Child<Image>(MailButton.gameObject, "NotificationsBadge").gameObject, "NotificationsCountText");
			NotificationsCountText.transform.parent.gameObject.SetActive(false);
			ShopButton = Child<Button>(hud, "ShopButton");
			LocationsButton = Child<Button>(hud, "LocationsButton");
			UnlockLevelsButton = Child<Button>(hud, "UnlockLevelsButton");
			DailyRewardButton = Child<Button>(hud, "DailyRewardButton");
			QuestsButton = Child<Button>(hud, "QuestsButton");
			AvailableQuestsText = Child<Text>(Child<Image>(QuestsButton.gameObject, "QuestsBadge").gameObject, "AvailableQuestsText");
			AvailableQuestsText.transform.parent.gameObject.SetActive(false);
			Set(Menu, "settingsButton", SettingsButton);
			Set(Menu, "mailButton", MailButton);
			Set(Menu, "notificationsCountText", NotificationsCountText);
			Set(Menu, "shopButton", ShopButton);
			Set(Menu, "locationsButton", LocationsButton);
			Set(Menu, "unlockLevelsButton", UnlockLevelsButton);
			Set(Menu, "cameraController", CameraController);
			Set(Menu, "dailyRewardButton", DailyRewardButton);
			Set(Menu, "dailyRewardTimerText", Child<Text>(DailyRewardButton.gameObject, "TimerText"));
			Set(Menu, "availableQuestsText", AvailableQuestsText);
			Set(Menu, "questsDialogButton", QuestsButton);

			var hearts = Child<HeartsTimer>(hud, "Hearts");
			HeartsPlusButton = Child<Button>(hearts.gameObject, "HeartsPlusButton");
			HeartsNumberText = Child<Text>(hearts.gameObject, "HeartsNumberText");
			HeartsTimerText = Child<Text>(hearts.gameObject, "HeartsTimerText");
			var endlessIcon = Child<Image>(hearts.gameObject, "EndlessEnergieIcon");
			endlessIcon.enabled = false;
			Set(Menu, "heartsPlusButton", HeartsPlusButton);
			Set(hearts, "heartsNumberText", HeartsNumberText);
			Set(hearts, "heartsTimerText", HeartsTimerText);
			Set(hearts, "endlessEnergieIcon", endlessIcon);

			var coins = Child<CoinsCounter>(hud, "Coins");
			CoinsPlusButton = Child<Button>(coins.gameObject, "CoinsPlusButton");
			CoinsText = Child<Text>(coins.gameObject, "CoinsText");
			Set(coins, "plusButton", CoinsPlusButton);
			Set(coins, "countText", CoinsText);

			var scoresBar = Child<Image>(hud, "ScoresBarBg").gameObject;
			var rewardBar = scoresBar.AddComponent<RewardProgressBar>();
			ChestStarsText = Child<Text>(scoresBar, "ChestRewardScoresText");
			ChestStarsText.text = "{0}/{1}";
			ChestProgressFill = Child<Image>(scoresBar, "ProgressBarFill");
			var notReadyText = Child<Text>(scoresBar, "DailyRewardNotReadyText");
			notReadyText.gameObject.SetActive(false);
			Set(rewardBar, "chestRewardScoresText", ChestStarsText);
			Set(rewardBar, "progressBarFill", ChestProgressFill);
			Set(rewardBar, "dailyRewardNotReadyOnTutorialText", notReadyText);
			ChestItem = Child<MapChestItem>(hud, "MapChestItem").gameObject;
			QuestsItem = Child<MapQuestsItem>(hud, "MapQuestsItem").gameObject;

			var eventSystem = Root("EventSystem");
			eventSystem.AddComponent<EventSystem>();
			var loader = Root("MapLoader");
			loader.AddComponent<MapLoader>();

			foreach (GameObject root in new[] { cameraObject, uiCameraObject, eventSystem, loader })
				root.SetActive(true);
		}

		static GameObject Root(string name)
		{
			var root = new GameObject(name);
			root.SetActive(false);
			return root;
		}
	}
}
