using Game.Base;
using Game.Base.Configs;
using Game.Base.Units;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Gameplay
{
	// G20: the startup tutorial of a fresh player from the map through level 1, and a new enemy's tutorial.
	public class TutorialTests : GameTest
	{
		static TutorialMain Tutorial => TutorialMain.Instance;

		static Text MessageText(string character) => (Text)GameplayTestSteps.Field(GameplayTestSteps.Field(Tutorial, "messageComponent"), character + "MessageText");

		// The message of a key shown by the tutorial's guide or by the villain.
		static bool MessageShown(string key) => System.Array.Exists(new[] { MessageText("tutorialChar"), MessageText("evilChar") },
			text => text.gameObject.activeInHierarchy && text.text == LanguageManager.Instance.GetTextValue(key));

		// Waits for the message of a step, taps it away (on the blackout, or on the highlighted area) and lets the
		// next step show.
		static void Tap(string button, string key)
		{
			Assert.True(Engine.RunUntil(() => MessageShown(key), 10));
			Assert.True(EventSystem.Click(((Button)GameplayTestSteps.Field(Tutorial, button)).gameObject));
			Engine.Step(90);
		}

		// The drag of a row (or a column) the tutorial teaches: it makes a run of three in the cells it leaves open.
		static int TaughtDrag(bool column, int line)
		{
			PlayerField model = GameplayTestSteps.Model;
			for (int cells = 1; cells < (column ? 3 : 8); cells++)
			{
				var grid = new PlayerUnitData[8, 3];
				for (int col = 0; col < 8; col++)
					for (int row = 0; row < 3; row++)
					{
						int toCol = !column && row == line ? (col + cells) % 8 : col, toRow = column && col == line ? (row + cells) % 3 : row;
						if (model.GetCellEffect(toCol, toRow) != CellType.MATCHING_BLOCKER)
							grid[toCol, toRow] = model.GetUnitData(col, row);
					}
				if (GameplayTestSteps.HasMatch(grid))
					return cells;
			}
			return 0;
		}

		static void StartFresh()
		{
			Screen.width = 1920;
			Screen.height = 1080;
			PlayerParams.ForceSeed = true;
			PlayerParams.PreviousRandomSeed = 1;
			Map.MapSteps.Open();
		}

		[Fact]
		public void AFreshPlayersFirstLevelTutorialAdvancesStepByStepAndIsSaved()
		{
			StartFresh();
			Assert.Equal((1, 2), (Tutorial.TutorialNumber, Tutorial.TutorialStep));
			Tap("blackoutImage", "tutorial_1_2_message");
			Assert.Equal(3, Tutorial.TutorialStep);
			Assert.True(EventSystem.Click(Map.MapSteps.LevelItem(1).gameObject));
			Assert.True(Engine.RunUntil(() => GameplayScene.Game != null, 20));
			Assert.Equal((2, 1), (Tutorial.TutorialNumber, Tutorial.TutorialStep));
			foreach (var (message, next) in new[] { ("2_1", 3), ("2_3", 4), ("2_4", 5) })
			{
				Tap("areaSelectionButton", "tutorial_" + message + "_message");
				Assert.Equal(next, Tutorial.TutorialStep);
			}

			// G6: the hand hint loops the taught drag along the middle row, from its first knight to the last column.
			var uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
			Vector2 from = GameplayTestSteps.CellOnScreen(GameplayScene.PlayerField, 0, 1), to = GameplayTestSteps.CellOnScreen(GameplayScene.PlayerField, 7, 1);
			float handLeft = float.MaxValue, handRight = float.MinValue;
			for (int frame = 0; frame < 60; frame++, Engine.Step())
			{
				Vector3 hand = uiCamera.WorldToScreenPoint(GameObject.Find("Hand(Clone)").transform.position);
				Assert.InRange(hand.y, from.y - 1, from.y + 1);
				(handLeft, handRight) = (Mathf.Min(handLeft, hand.x), Mathf.Max(handRight, hand.x));
			}
			Assert.InRange(handLeft, from.x, from.x + GameplayScene.PlayerField.SpacingHorizontal / 2);
			Assert.InRange(handRight, to.x - 1, to.x + 1);

			// Only the taught move is taken: here a drag of the middle row.
			PlayerUnitData front = GameplayTestSteps.Model.GetUnitData(7, 0);
			GameplayTestSteps.DragRow(0, 1);
			Assert.Same(front, GameplayTestSteps.Model.GetUnitData(7, 0));
			GameplayTestSteps.DragRow(1, TaughtDrag(false, 1) - 8);
			Engine.Step(90);
			Assert.Equal(6, Tutorial.TutorialStep);
			Tap("areaSelectionButton", "tutorial_2_6_message");
			Tap("blackoutImage", "tutorial_2_7_message");
			Assert.Equal(8, Tutorial.TutorialStep);
			GameplayTestSteps.DragColumn(4, TaughtDrag(true, 4));
			Engine.Step(90);
			Assert.Equal(9, Tutorial.TutorialStep);
			GameplayTestSteps.DragColumn(4, TaughtDrag(true, 4) - 3);
			Engine.Step(90);
			Assert.Equal(10, Tutorial.TutorialStep);
			Tap("blackoutImage", "tutorial_2_10_message");
			Assert.Equal(11, Tutorial.TutorialStep);
			Assert.True(GameplayTestSteps.Click(GameplayScene.AttackButton));

			Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "map" && MessageShown("tutorial_3_1_message"), 120));
			Assert.Equal((3, 1), (Tutorial.TutorialNumber, Tutorial.TutorialStep));
			Assert.Equal(3, PlayerPrefs.GetInt("tutorial", 0));
			Assert.True(PlayerPrefs.GetInt("global_tutorial_num", 0) > 1);
			Assert.Empty(Engine.Exceptions);
		}

		// A player past the startup tutorial meets the wall on level 3: two messages of the villain, then the wall shown.
		[Fact]
		public void TheNewEnemyTutorialShowsItsStepsOnceAndIsSaved()
		{
			Map.MapSteps.PlayerAt(3);
			StartFresh();
			GameplayTestSteps.StartLevel(3);
			foreach (var (step, button) in new[] { (1, "blackoutImage"), (2, "blackoutImage"), (3, "areaSelectionButton") })
			{
				Assert.Equal(0, PlayerPrefs.GetInt("unit_tutorial_WallUnit", 0));
				Tap(button, "tutorial_new_enemy_WallUnit_message_step_" + step);
			}
			Assert.Equal(1, PlayerPrefs.GetInt("unit_tutorial_WallUnit", 0));
			Assert.False(Tutorial.EnemyUnitTutorialActive);
			Assert.True(GameplayTestSteps.WaitForPlay());
			Assert.False(MessageText("evilChar").gameObject.activeInHierarchy);
			Assert.Empty(Engine.Exceptions);
		}

		// Level 7, the first night level: three messages on the highlighted field, then the wave banner and play.
		[Fact]
		public void TheNightTutorialShowsItsMessagesThenTheLevelPlays()
		{
			PlayerParams.SetUnitTutorialPassed("WallUnit", true);
			Map.MapSteps.PlayerAt(7);
			StartFresh();
			GameplayTestSteps.StartLevel(7);
			for (int message = 1; message <= 3; message++)
				Tap("areaSelectionButton", "tutorial_night_message" + message);
			Assert.True(PlayerParams.GetCustomTutorialEventPassed(TutorialMain.PlayerTutorialEventType.TUTORIAL_NIGHT));
			Assert.True(GameplayTestSteps.WaitForPlay());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
