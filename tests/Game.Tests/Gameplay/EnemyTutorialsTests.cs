using System;
using Game.Base;
using Game.Base.Configs;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Gameplay
{
	// Each enemy kind with a tutorial, on the first map level it appears in: the level's layout gives the cells its
	// tutorial highlights, the tutorial shows its steps and is saved.
	public class EnemyTutorialsTests : GameTest
	{
		static TutorialMain Tutorial => TutorialMain.Instance;

		// Each kind's first level in map order, its class and its steps: tapped on the blackout (B) or, when cells
		// are highlighted, on the highlighted area (A).
		static readonly (int level, string unit, string steps)[] FirstMeetings =
		{
			(3, "WallUnit", "BBA"), (11, "UndeadUnit", "BBAB"), (12, "OgreBossUnit", "BBAA"), (13, "WizardUnit", "BBAA"),
			(14, "ColorWallUnit", "BBA"), (15, "MightyEnemyUnit", "BBAA"), (18, "OrcBossUnit", "BAA"),
			(21, "NecromancerUnit", "BBAA"), (24, "SkeletonUnitBoss", "BBA"),
		};

		static bool MessageShown(string key) => Array.Exists(new[] { "tutorialChar", "evilChar" }, character =>
		{
			var text = (Text)GameplayTestSteps.Field(GameplayTestSteps.Field(Tutorial, "messageComponent"), character + "MessageText");
			return text.gameObject.activeInHierarchy && text.text == LanguageManager.Instance.GetTextValue(key);
		});

		// A returning player with tutorials on, who met the kinds of the levels before, starts the level.
		[Theory]
		[InlineData(11)]
		[InlineData(12)]
		[InlineData(13)]
		[InlineData(14)]
		[InlineData(15)]
		[InlineData(18)]
		[InlineData(21)]
		[InlineData(24)]
		public void ANewEnemyKindsTutorialShowsOnItsFirstLevelAndIsSaved(int level)
		{
			var (_, unit, steps) = Array.Find(FirstMeetings, meeting => meeting.level == level);
			foreach (var meeting in FirstMeetings)
				if (meeting.level < level)
					PlayerParams.SetUnitTutorialPassed(meeting.unit, true);
			Map.MapSteps.PlayerAt(level);
			Screen.width = 1920;
			Screen.height = 1080;
			Map.MapSteps.Open();
			GameplayTestSteps.StartLevel(level);
			Assert.Empty(Engine.Exceptions);
			Assert.True(Tutorial.EnemyUnitTutorialActive);

			for (int step = 1; step <= steps.Length; step++)
			{
				Assert.Equal(0, PlayerPrefs.GetInt("unit_tutorial_" + unit, 0));
				Assert.True(Engine.RunUntil(() => MessageShown("tutorial_new_enemy_" + unit + "_message_step_" + step), 10), unit + " step " + step);
				Assert.True(EventSystem.Click(((Button)GameplayTestSteps.Field(Tutorial, steps[step - 1] == 'A' ? "areaSelectionButton" : "blackoutImage")).gameObject));
				Engine.Step(90);
			}
			Assert.Equal(1, PlayerPrefs.GetInt("unit_tutorial_" + unit, 0));
			Assert.False(Tutorial.EnemyUnitTutorialActive);
			Assert.True(GameplayTestSteps.WaitForPlay());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
