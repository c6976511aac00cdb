/*
 * Drives the start screen and the moves between scenes. The Facebook test builds the first scene
 * and follows its failure, retry and success dialogs, with login results set through the FB test
 * setters. The navigation test walks a table of ScenesNavigator moves and checks the state before
 * and after each one. The sleep test watches Screen.sleepTimeout through a minute of idle frames,
 * a click, a scene load and a drag.
 */
using System;
using System.Linq;
using Facebook.Unity;
using Game.Base;
using Game.Base.Configs;
using Game.ExternalServices.Facebook;
using Game.UI.Dialogs;
using Game.UI.Menu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Map
{
	// S3, S4: Facebook connect from the start screen, and the moves between scenes behind the preloader's fade; the
	// first scene's IncreaseSleepTimeout keeping the screen awake while the player touches it.
	public class StartAndNavigationTests : GameTest
	{

		[Fact]
		public void S3_FacebookConnectFromTheStartScreenOnAFirstStartOffersRetryAfterAnErrorThenShowsSuccessAndPays()
		{
			// A first start: no earlier run has put the configs under persistentDataPath.
			FirstScene.Build();
			var facebookButton = FirstScene.FacebookButton;
			// Waits, with a limit of 30, until the Facebook button is enabled and its anchored y
			// is -100 or more, so the click hits it in its resting place.
			Assert.True(Engine.RunUntil(() => facebookButton.enabled && facebookButton.GetComponent<RectTransform>().anchoredPosition.y >= -100, 30));

			EventSystem.Click(facebookButton.gameObject);
			Engine.Step(15);
			// No login user is set yet, so the connect fails and a yes/no dialog offers a retry.
			var noConnection = UnityEngine.Object.FindObjectOfType<YesNoDialog>();
			Assert.True(noConnection.Visible);
			Assert.False(FB.IsLoggedIn);

			// The login user set here makes the retry on Yes succeed.
			FB.TestSetLoginUser("1001");
			int coins = PlayerParams.Coins;
			EventSystem.Click(MapSteps.Part(noConnection, "YesButton"));
			Engine.Step(15);
			Assert.True(FB.IsLoggedIn);
			Assert.True(UnityEngine.Object.FindObjectOfType<FacebookConnectSuccessDialog>().Visible);
			// The first connection pays 150 coins and hides the start screen's Facebook button.
			Assert.Equal(coins + 150, PlayerParams.Coins);
			Assert.False(facebookButton.gameObject.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void S4_EachSceneMoveLoadsBehindTheFadeResetsTheTutorialStepAndClearsFriends()
		{
			Engine.SceneBuilders.Remove("gameplay_scene");
			MapSteps.PlayerAt(42);
			FB.TestSetLoggedIn("1001");
			// The friends reply gives FetchFriends a list to put into InGameFriends before each
			// move.
			FB.TestSetGraphResponse("me/friends", "{\"data\":[{\"id\":\"2002\",\"name\":\"Ann\"}]}");
			MapSteps.Open();
			var preloaderImage = MapSteps.Part(Game.UI.Preloader.Instance, "PreloaderImage").GetComponent<Image>();
			float fadeAtLoad = 0;
			// Records the preloader image's alpha at every scene load; 1 means the scene loaded
			// behind a fully opaque fade.
			SceneManager.sceneLoaded += (scene, mode) => fadeAtLoad = preloaderImage.color.a;

			// Each entry holds a move, the scene it must end in and the location MapLoader must
			// report afterwards; the moves to non-map scenes expect the location left by the load
			// before them.
			var moves = new (Action move, string scene, LOCATION_TYPE location)[]
			{
				(ScenesNavigator.GoToGameplayeScene, "gameplay_scene", LOCATION_TYPE.VILLAGE),
				(ScenesNavigator.GoToMapScene, "map", LOCATION_TYPE.VILLAGE),
				(() => ScenesNavigator.GoToMapScene(LOCATION_TYPE.FOREST), "map", LOCATION_TYPE.FOREST),
				(ScenesNavigator.GoToDebugScreen, "menu", LOCATION_TYPE.FOREST),
				(ScenesNavigator.GoToMenuScene, "menu", LOCATION_TYPE.FOREST),
			};
			foreach (var (move, scene, location) in moves)
			{
				// Friends are fetched and the tutorial is moved to step 2 before every move, so
				// the asserts after the move can see both reset.
				FacebookManager.FetchFriends();
				TutorialMain.Instance.CompleteStep();
				Engine.Step(2);
				Assert.NotNull(FacebookManager.InGameFriends);
				Assert.Equal(2, TutorialMain.Instance.TutorialStep);

				// The move itself clears the friends and sets the tutorial back to step 1, before
				// any frame runs.
				move();
				Assert.Null(FacebookManager.InGameFriends);
				Assert.Equal(1, TutorialMain.Instance.TutorialStep);
				Assert.True(MapSteps.RunUntilLoaded(scene));
				Assert.Equal(scene, SceneManager.GetActiveScene().name);
				Assert.Equal(1f, fadeAtLoad);
				Assert.Equal(location, MapLoader.LastLoadedLocation);
			}
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheScreenStaysAwakeUntilAMinuteWithoutATouchAndAClickOrDragWakesItAcrossSceneLoads()
		{
			FirstScene.Build();
			Engine.Step();
			// The first scene keeps the screen awake from its first frame.
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
			// 61 × 30 = 1830 frames is 61 seconds at 30 frames a second, just past the minute
			// without a touch, so the system setting returns.
			Engine.Step(61 * 30);
			Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
			EventSystem.Click(FirstScene.PlayButton.gameObject);
			Engine.Step();
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

			Assert.True(MapSteps.RunUntilLoaded("map"));
			// Exactly one IncreaseSleepTimeout behaviour may exist once the map has loaded.
			Assert.Single(UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(), behaviour => behaviour.GetType().Name == "IncreaseSleepTimeout");
			Engine.Step(61 * 30);
			Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
			// A four-step drag across the map's drag area counts as a touch, just as a click does.
			EventSystem.Drag(MapScene.DragArea.gameObject, new Vector2(500, 900), new Vector2(300, 900), 4);
			Engine.Step();
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
