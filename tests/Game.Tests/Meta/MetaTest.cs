using System;
using System.Linq;
using Game.Base.Configs;
using Game.UI.Dialogs;
using Gameplay;
using Map;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Meta
{
	// Base of the meta-game tests: a returning player (levels open, tutorials off, today's daily reward taken),
	// started as the host does to the map that the map scene builds.
	public abstract class MetaTest : GameTest
	{
		protected void StartToMap(int availableLevel)
		{
			ReturningPlayer(availableLevel);
			MapSteps.Open();
			Engine.Step(30);
		}

		protected static void ReturningPlayer(int availableLevel)
		{
			PlayerParams.AvailableLevelNum = availableLevel;
			PlayerParams.TutorialEnabled = false;
			PlayerParams.LastDailyRewardReceiveTime = DateTime.Now;
		}

		// A level played from the map: its point tapped, Play on the level dialog, the gameplay scene started.
		protected void StartLevel(int availableLevel, int level)
		{
			StartToMap(availableLevel);
			PlayFromMap(level);
		}

		protected static void PlayFromMap(int level)
		{
			Screen.width = 1920;
			Screen.height = 1080;
			// The map takes input once its opening animations are over.
			Assert.True(Engine.RunUntil(() => EventSystem.current != null, 10));
			Click(MapSteps.LevelItem(level), "");
			Click(Shown<OpenLevelDialog>(), "Panel/PlayButton");
			Assert.True(RunUntilScene("gameplay_scene"));
			Assert.True(GameplayTestSteps.WaitForPlay());
		}

		// Runs frames until `scene` is the active one; a map load waits on the update check's real I/O, so by the clock.
		protected static bool RunUntilScene(string scene)
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			while (SceneManager.GetActiveScene().name != scene && clock.Elapsed.TotalSeconds < 30)
				Engine.Step();
			Engine.Step(60);
			return SceneManager.GetActiveScene().name == scene;
		}

		// The next start of the game: it reads what this one saved.
		protected static void Restart()
		{
			Engine.Reset();
			ResetGameStatics();
		}

		// Dialogs showing now (active, on either dialogs canvas).
		protected static T Shown<T>() where T : DialogBase =>
			UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(dialog => dialog.gameObject.activeInHierarchy);

		// The object at a path of child names below root, as the prefab names them.
		protected static GameObject Find(Component root, string path)
		{
			Transform found = root.transform;
			foreach (string name in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				Transform parent = found;
				found = null;
				for (int i = 0; i < parent.childCount && found == null; i++)
					if (parent.GetChild(i).name == name)
						found = parent.GetChild(i);
				Assert.True(found != null, path);
			}
			return found.gameObject;
		}

		protected static void Click(Component root, string path)
		{
			Assert.True(EventSystem.Click(Find(root, path)), path);
			Engine.Step(30);
		}
	}
}
