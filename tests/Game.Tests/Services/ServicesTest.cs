using System;
using System.Diagnostics;
using System.Linq;
using Game;
using Game.Base;
using Game.Base.Configs;
using Game.UI.Dialogs;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Services
{
	// Set-up shared by the service job tests: the configs put in place as the start does (UpdateManager's startup
	// check; its web check fails fast against a closed local port), the start run to the map, and a dialog's
	// show animation played out.
	public abstract class ServicesTest : GameTest
	{
		// Runs UpdateManager's startup check as ScenesNavigator does, by the clock (its web check is real I/O).
		protected static bool RunStartupCheck(double maxSeconds = 20)
		{
			bool done = false;
			Helpers.StartCoroutine(UpdateManager.Instance.CheckUpdatesConfigsOnStartup(() => done = true));
			var clock = Stopwatch.StartNew();
			while (!done && clock.Elapsed.TotalSeconds < maxSeconds)
				Engine.Step();
			return done;
		}

		protected static void PutConfigsInPlace() => Assert.True(RunStartupCheck());

		// A returning player (tutorials passed, today's daily reward taken) started as the host does, up to the map
		// the map scene builds (availableLevel 0: the saved progress).
		protected static void StartToMap(int availableLevel = 0)
		{
			if (availableLevel > 0)
				PlayerParams.AvailableLevelNum = availableLevel;
			PlayerParams.TutorialStage = 100;
			PlayerParams.LastDailyRewardReceiveTime = DateTime.Now;
			Assert.Equal("map", Program.Run());
			Engine.Step(90);
		}

		// The dialog of this type showing now.
		protected static T Shown<T>() where T : DialogBase =>
			UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(dialog => dialog.gameObject.activeInHierarchy);

		// The object at a path of child names below root, as the prefab names them.
		protected static GameObject Find(Component root, string path)
		{
			Transform found = root.transform;
			foreach (string name in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
				found = found.GetComponentsInChildren<Transform>(true).First(child => child.parent == found && child.name == name);
			return found.gameObject;
		}

		protected static void Click(Component root, string path, int frames = 30)
		{
			Assert.True(EventSystem.Click(Find(root, path)), path);
			Engine.Step(frames);
		}

	}
}
