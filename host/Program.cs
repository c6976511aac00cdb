// The start: plays the engine's part for the first scene, runs the frame loop, clicks Play as a player would when
// the start screen has shown its buttons, and runs until the game loads its next scene.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main()
	{
		string loaded = Run();
		System.Console.WriteLine("scene loaded: " + (loaded ?? "none"));
		return loaded != null && Engine.Exceptions.Count == 0 ? 0 : 1;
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
