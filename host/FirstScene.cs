// The engine's part for the game's first scene (no scene files here): builds its root objects with the game's
// own classes — the Preloader with its image, sprites, splash canvas and text, the tutorial (kept across scenes) with
// its blackout, highlight and message views, the NotificationsHelper, the log Console and IncreaseSleepTimeout (all
// three keep themselves across scenes), and the menu: TempMenu with its StartScreenUI and the Play and Facebook
// buttons, whose clicks the scene wires to GoToMap and LoginToFB. The "menu" scene, loaded again later, builds the
// menu part only.
using System.Reflection;
using Game.Base;
using Game.Base.TutorialComponents;
using Game.UI;
using Game.Utils;
using UnityEngine;
using UnityEngine.UI;

public static class FirstScene
{
	public static StartScreenUI StartScreen { get; private set; }
	public static Button PlayButton { get; private set; }
	public static Button FacebookButton { get; private set; }

	public static void Build()
	{
		BuildPreloader();

		var tutorialObject = new GameObject("Tutorial");
		tutorialObject.SetActive(false);
		var tutorial = tutorialObject.AddComponent<TutorialMain>();
		var tutorialCamera = Child<Camera>(tutorialObject, "TutorialCamera");
		var messages = Child<TutorialMessageComponent>(tutorialObject, "Messages");
		foreach (string name in new[] { "tutorialCharImage", "evilCharImage" })
			Set(messages, name, Child<RectTransform>(messages.gameObject, name));
		foreach (string name in new[] { "tutorialCharMessageText", "evilCharMessageText" })
			Set(messages, name, Child<Text>(messages.gameObject, name));
		foreach (string name in new[] { "evilEmotion", "funEmotion", "stunnedEmotion", "tutorialCharTriangle", "evilCharTriangle" })
			Set(messages, name, Child<RectTransform>(messages.gameObject, name).gameObject);
		Set(tutorial, "tutorialCamera", tutorialCamera);
		Set(tutorial, "blackoutImage", Child<Image>(tutorialObject, "Blackout").gameObject.AddComponent<Button>());
		var areaSelection = Child<RawImage>(tutorialObject, "AreaSelection");
		areaSelection.gameObject.AddComponent<RaycastHitAlphaTest>();
		Set(tutorial, "areaSelectionImage", areaSelection);
		Set(tutorial, "areaSelectionButton", Child<Image>(tutorialObject, "AreaSelectionButton").gameObject.AddComponent<Button>());
		Set(tutorial, "duplicateAreaBlackoutImage", Child<RawImage>(tutorialObject, "DuplicateAreaBlackout"));
		Set(tutorial, "messageComponent", messages);
		tutorialObject.SetActive(true);

		new GameObject("NotificationsHelper").AddComponent<NotificationsHelper>();
		new GameObject("Console").AddComponent<Console>();
		new GameObject("IncreaseSleepTimeout").AddComponent<Game.IncreaseSleepTimeout>();
		BuildMenu();
	}

	public static void BuildMenu()
	{
		var menuObject = new GameObject("TempMenu");
		menuObject.SetActive(false);
		var canvas = Child<Canvas>(menuObject, "StartScreen");
		StartScreen = canvas.gameObject.AddComponent<StartScreenUI>();
		PlayButton = Child<Button>(canvas.gameObject, "PlayButton");
		FacebookButton = Child<Button>(canvas.gameObject, "FacebookButton");
		FacebookButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -100);
		PlayButton.onClick.AddListener(StartScreen.GoToMap);
		FacebookButton.onClick.AddListener(StartScreen.LoginToFB);
		Set(StartScreen, "playButton", PlayButton);
		Set(StartScreen, "facebookButton", FacebookButton);
		Set(menuObject.AddComponent<TempMenu>(), "startScreenUI", StartScreen);
		menuObject.SetActive(true);
	}

	public static void BuildPreloader()
	{
		var preloaderObject = new GameObject("Preloader");
		preloaderObject.SetActive(false);
		preloaderObject.AddComponent<Canvas>();
		preloaderObject.AddComponent<GraphicRaycaster>();
		var preloader = preloaderObject.AddComponent<Preloader>();
		var splashCanvas = new GameObject("StartSplashCanvas").AddComponent<Canvas>();
		Set(preloader, "preloaderImage", Child<Image>(preloaderObject, "PreloaderImage"));
		Set(preloader, "fadeDuration", 0.3f);
		Set(preloader, "normalImage", Resources.Load<Sprite>("Art/preloader"));
		Set(preloader, "nightImage", Resources.Load<Sprite>("Art/preloader_night"));
		Set(preloader, "startSplashCanvas", splashCanvas);
		Set(preloader, "startSplash", Child<Image>(splashCanvas.gameObject, "StartSplash"));
		Set(preloader, "checkingUpdatesText", Child<Text>(preloaderObject, "CheckingUpdatesText"));
		preloaderObject.SetActive(true);
	}

	public static T Child<T>(GameObject parent, string name) where T : Component
	{
		var child = new GameObject(name);
		child.AddComponent<RectTransform>();
		child.transform.SetParent(parent.transform, false);
		return child.AddComponent<T>();
	}

	public static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}
