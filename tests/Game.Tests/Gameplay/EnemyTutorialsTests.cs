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
	// Each enemy kind and each field element (stone, move blocker, mist) with a tutorial, on the first map level it appears
	// in: the level's layout gives the cells its tutorial highlights, the tutorial shows its steps and is saved.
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

		// The first levels of stone, move blockers and mist: the cells the element's tutorial highlights hold it, and
		// the tutorial shows its messages (each tapped on the highlighted area) and is saved.
		[Theory]
		[InlineData(20, "TUTORIAL_PETRIFICATION", "tutorial_gameplay_element_TUTORIAL_PETRIFICATION_message_step_", 3)]
		[InlineData(9, "MOVE_BLOCKER_UNIT", "tutorial_gameplay_element_MOVE_BLOCKER_UNIT_message_step_", 2)]
		[InlineData(10, "TUTORIAL_MIST", "tutorial_mist_message", 3)]
		public void AnElementsTutorialShowsOnItsFirstLevelOverTheCellsItHighlights(int level, string tutorial, string key, int steps)
		{
			foreach (var meeting in FirstMeetings)
				PlayerParams.SetUnitTutorialPassed(meeting.unit, meeting.level < level);
			PlayerParams.SetGamplayTutorialPassed(TutorialMain.PlayerTutorialEventType.MOVE_BLOCKER_UNIT, level > 9);
			Map.MapSteps.PlayerAt(level);
			Map.MapSteps.Open();
			GameplayTestSteps.StartLevel(level);
			PlayerField model = GameplayTestSteps.Model;
			Assert.True(level == 20 ? model.UnitHasPetrification(7, 0) && model.UnitHasPetrification(7, 1) && model.UnitHasPetrification(7, 2)
				: level == 9 ? model.UnitIsMoveBlocker(0, 1) : Array.Exists(new[] { 0, 1, 2 }, row => model.GetCellEffect(4, row) == CellType.MIST));

			for (int step = 1; step <= steps; step++)
			{
				Assert.True(Engine.RunUntil(() => MessageShown(key + step), 10), tutorial + " step " + step);
				Assert.True(EventSystem.Click(((Button)GameplayTestSteps.Field(Tutorial, "areaSelectionButton")).gameObject));
				Engine.Step(90);
			}
			Assert.Equal(1, PlayerPrefs.GetInt(tutorial, 0));
			Assert.True(GameplayTestSteps.WaitForPlay());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
