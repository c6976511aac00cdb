// The start: registers the builders of the scenes the game loads by name, plays the engine's part for the first
// scene, runs the frame loop, clicks Play as a player would when the start screen has shown its buttons, runs until
// the game loads its next scene and prints what the map shows. `editor N` starts the level editor instead.
using System;
using System.Linq;
using Game.UI.Menu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length == 2 && args[0] == "editor")
			return LevelEditor.Run(args[1]);
		RegisterScenes();
		string loaded = Run();
		System.Console.WriteLine("scene loaded: " + (loaded ?? "none"));
		if (loaded == "map")
		{
			MapLevelItem[] points = Map.MapScene.Map.GetComponentsInChildren<MapLevelItem>();
			string location = MapLoader.LastLoadedLocation.ToString();
			System.Console.WriteLine("map: " + location[0] + location.Substring(1).ToLowerInvariant() + ", " + points.Length + " level points, level "
				+ points.Where(point => point.GetComponent<BoxCollider>().enabled).Max(point => point.Level) + " open");
		}
		return loaded != null && Engine.Exceptions.Count == 0 ? 0 : 1;
	}

	// The scenes the game loads by name: the menu part of the first scene, the map and the gameplay scene.
	public static void RegisterScenes()
	{
		Engine.SceneBuilders["menu"] = FirstScene.BuildMenu;
		Engine.SceneBuilders["map"] = Map.MapScene.Build;
		Engine.SceneBuilders["gameplay_scene"] = Gameplay.GameplayScene.Build;
	}

	public static string Run()
	{
		string loaded = null;
		SceneManager.sceneLoaded += (scene, mode) => loaded = scene.name;
		FirstScene.Build();
		var play = FirstScene.PlayButton;
		if (!Engine.RunUntil(() => play.enabled && play.GetComponent<RectTransform>().anchoredPosition.y >= 0, 30))
			return null;
		EventSystem.Click(FirstScene.PlayButton.gameObject);
		// The update check waits on real I/O, so the loop runs by the clock here, at most a minute.
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (loaded == null && clock.Elapsed.TotalSeconds < 60)
			Engine.Step();
		return loaded;
	}
}
