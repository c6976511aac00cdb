// Steps of the map tests on top of the host's map scene: a saved player, the start run to the map, a scene load
// waited for, and the parts of the map's objects.
using System;
using Game.Base.Configs;
using Game.UI.Menu;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Map
{
	public static class MapSteps
	{
		// A level point of the location's map that MapLoader built.
		public static MapLevelItem LevelItem(int level) => Array.Find(MapScene.Map.GetComponentsInChildren<MapLevelItem>(), item => item.Level == level);

		// A part of a dialog or map object by its name (inactive parts included).
		public static GameObject Part(Component item, string name) => Array.Find(item.GetComponentsInChildren<Transform>(true), part => part.name == name).gameObject;

		// A player past the tutorial who took today's daily reward, at `level` (then Open() shows the map as is).
		public static void PlayerAt(int level)
		{
			PlayerParams.TutorialStage = 100;
			PlayerParams.AvailableLevelNum = level;
			PlayerParams.LastDailyRewardReceiveTime = DateTime.Now;
		}

		// Reaches the map as the game does: the whole start (host/Program.Run), then a second of frames for the map's
		// Start and the preloader's fade.
		public static void Open()
		{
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
	}
}
