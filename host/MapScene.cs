// The engine's part for the "map" scene (no scene files here): builds its root objects with the game's own classes —
// the main camera (tk2dCamera, MapCameraController with its SmoothDrag, dragged through an InputController), the
// UICamera with the HUD canvas (MenuUIController and its buttons, HeartsTimer, CoinsCounter, RewardProgressBar with
// its ScoresBarBg, MapChestItem, MapQuestsItem), an EventSystem and the MapLoader that builds the location's map.
// Each root is wired while inactive, then activated: camera first, so the map finds it when MapLoader wakes.
using Game.Controllers;
using Game.UI.Menu;
using Game.Utils;
using UI.Menu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static FirstScene;

namespace Map
{
	/// <summary>
	/// Builds the map scene in code and exposes its parts through static properties. The Child and
	/// Set helpers come from FirstScene through using static.
	/// </summary>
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

		// The location's map that MapLoader built.
		public static Game.UI.Menu.Map Map => UnityEngine.Object.FindObjectOfType<Game.UI.Menu.Map>();

		public static void Build()
		{
			var cameraObject = Root("Main Camera");
			cameraObject.tag = "MainCamera";
			cameraObject.transform.position = new Vector3(0, 0, -10);
			// orthographicSize is half the view's height in world units. On a 1080-pixel-high
			// screen it is 540, so one world unit spans one pixel.
			cameraObject.AddComponent<Camera>().orthographicSize = Screen.height / 2f;
			cameraObject.AddComponent<tk2dCamera>();
			var smoothDrag = cameraObject.AddComponent<SmoothDrag>();
			CameraController = cameraObject.AddComponent<MapCameraController>();
			// The drag area is a child of the camera, and SmoothDrag reads drags from it.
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
			// Without a GraphicRaycaster on the canvas, the EventSystem could not hit the HUD
			// buttons.
			canvas.gameObject.AddComponent<GraphicRaycaster>();
			GameObject hud = canvas.gameObject;
			Menu = hud.AddComponent<MenuUIController>();
			SettingsButton = Child<Button>(hud, "SettingsButton");
			MailButton = Child<Button>(hud, "MailButton");
			NotificationsCountText = Child<Text>(Child<Image>(MailButton.gameObject, "NotificationsBadge").gameObject, "NotificationsCountText");
			// The text's parent is the badge image. It starts hidden while the text stays linked
			// to the menu.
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
			// The menu also gets the map camera controller built above.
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
			// Only the icon's Image component is disabled; its object stays active.
			endlessIcon.enabled = false;
			// The hearts plus button is linked to the menu, not to HeartsTimer, which only gets
			// the two texts and the icon.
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
			// The text starts as a composite format pattern with two placeholders.
			ChestStarsText.text = "{0}/{1}";
			ChestProgressFill = Child<Image>(scoresBar, "ProgressBarFill");
			var notReadyText = Child<Text>(scoresBar, "DailyRewardNotReadyText");
			// The not-ready text starts inactive and is linked to the reward bar.
			notReadyText.gameObject.SetActive(false);
			Set(rewardBar, "chestRewardScoresText", ChestStarsText);
			Set(rewardBar, "progressBarFill", ChestProgressFill);
			Set(rewardBar, "dailyRewardNotReadyOnTutorialText", notReadyText);
			// The chest and quests items are kept as GameObjects rather than as their components.
			ChestItem = Child<MapChestItem>(hud, "MapChestItem").gameObject;
			QuestsItem = Child<MapQuestsItem>(hud, "MapQuestsItem").gameObject;

			var eventSystem = Root("EventSystem");
			eventSystem.AddComponent<EventSystem>();
			var loader = Root("MapLoader");
			loader.AddComponent<MapLoader>();

			// Roots are activated one at a time, in array order, and each activation wakes that
			// root's components. MapLoader comes last, after the cameras and the EventSystem are
			// already active.
			foreach (GameObject root in new[] { cameraObject, uiCameraObject, eventSystem, loader })
				root.SetActive(true);
		}

		/// <summary>
		/// Makes an inactive, unparented root with no RectTransform. It stays asleep until Build
		/// activates it.
		/// </summary>
		static GameObject Root(string name)
		{
			var root = new GameObject(name);
			root.SetActive(false);
			return root;
		}
	}
}
