/*
 * Bootstraps the start screen. Awake installs shipped configs, seeds Unity's random generator from
 * the tick count and keeps the previous seed, selects the device language or English, and starts
 * the plugin manager. PluginManagerIsReady then runs the setup that depends on plugins (the stored
 * ID, notifications, shop and Facebook) and shows the start screen. It runs at once if the manager
 * is already ready, and otherwise from the ready event. OpenMap moves to the map scene and
 * advances the first tutorial step.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Game.UI;
using Game.UI.Menu;
using Game.Base;
using Game.Base.Configs;
using Game.ExternalServices.Facebook;
using Facebook.Unity;
using Game.Analytics;
using SmartLocalization;
using Game.ExternalServices.Notifications;

public class TempMenu : MonoBehaviour
{
	[SerializeField]
	bool skip;
	[SerializeField]
	Game.UI.StartScreenUI startScreenUI;

	TextAsset[] configs;
	Vector2 scrollPosition;
	int level;
	int seed;
	int previousSeed;
	bool canGoToMap = false;
	string exponeaID;
	bool showUI = true;

	void Awake ()
	{
		UpdateManager.PutShippedConfigsInPlace ();
		ShopManager.PreInitialize ();

		ObserversRegisterer.Init ();

		Input.multiTouchEnabled = false;

		seed = Environment.TickCount;
		// The stored seed is read before it is overwritten, so this component keeps the value from
		// the previous run.
		previousSeed = PlayerParams.PreviousRandomSeed;
		UnityEngine.Random.seed = seed;
		PlayerParams.PreviousRandomSeed = seed;

		Preloader.Instance.Hide();
		SmartLocalization.LanguageManager.SetDontDestroyOnLoad ();
		LanguageManager languageManager = LanguageManager.Instance;
		SmartCultureInfo currentCulture = languageManager.GetDeviceCultureIfSupported ();
		if (currentCulture != null)
		{
			languageManager.ChangeLanguage(currentCulture);
		}
		else
		{
			languageManager.ChangeLanguage("en");
		}
		ReadConfigs ();
		PluginManager.StartPluginManager ();
		Debug.Log ("check plugin manager ");
		// Checking readiness right away covers a manager that finished during StartPluginManager;
		// otherwise the event subscription below triggers setup.
		if (PluginManager.IsPluginManagerReady) {
			PluginManagerIsReady ();
		}
		PluginManager.PluginManagerIsReadyEvent += PluginManagerIsReady;
	}

	void PluginManagerIsReady ()
	{
		exponeaID = PlayerPrefs.GetString ("exponea_id", string.Empty);
		Debug.Log ("custom exponea id " + exponeaID);
		// Identify is called only when a non-empty ID was stored in PlayerPrefs.
		if (!string.IsNullOrEmpty(exponeaID)) {
			ExponeaProvider.Identify (exponeaID);
		}

		Debug.Log ("update notifications on startup");
		NotificationsManager.UpdateNotifications ();

		Debug.Log ("plugin manager ready");
		ShopManager.Initialize ();
		canGoToMap = true;

		if (skip) {
			showUI = false;
		}

		if (!FB.IsInitialized) {
			Debug.Log ("fb not initialized. starting initialization");
			FacebookManager.Initialize ();
		}
	
		startScreenUI.Show ();
		// Tells the next MenuUIController Awake to fade the start splash.
		MenuUIController.startup = true; 
		startScreenUI.Show ();
		startScreenUI.ShowButtons ();
	}

	void ReadConfigs ()
	{
		configs = Resources.LoadAll<TextAsset> ("Configs/Levels");
	}

	void LoadMapScene()
	{
		// If Facebook isn't initialized yet, the map opens from the initialization callback;
		// otherwise it opens at once.
		if (!FB.IsInitialized) {
			FacebookManager.Initialize (() => {
				OpenMap ();
			});
		} else {
			OpenMap ();
		}
	}

    public void OpenMap()
    {
        showUI = false;
        ScenesNavigator.GoToMapScene();
		//start tutorial
		bool showTutorial = TutorialMain.Instance.TutorialNumber == 1 && TutorialMain.Instance.TutorialStep == 1;
		if (showTutorial) {
			TutorialMain.Instance.CompleteStep ();
		}	
    }
}
