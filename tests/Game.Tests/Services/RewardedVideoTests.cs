using System.Linq;
using Game.Base.Boosters;
using Game.Base.Boosters.Startup;
using Game.Base.Configs;
using Game.UI.Dialogs;
using Map;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Services
{
	// M17: the free "+moves" startup booster of the level dialog comes only after a watched rewarded video; the
	// ads stand-in has none unless the test's own call makes one available.
	public class RewardedVideoTests : ServicesTest
	{
		[Fact]
		public void MovesBoosterWithoutStockComesOnlyAfterAWatchedAd()
		{
			StartToMap(9);
			PlayerParams.SubstractBooster(BoosterType.STARTUP_ADDITIONAL_MOVES, PlayerParams.GetBoosterCount(BoosterType.STARTUP_ADDITIONAL_MOVES));

			Click(MapSteps.LevelItem(9), "");
			OpenLevelDialog dialog = Shown<OpenLevelDialog>();
			var moves = Find(dialog, "Panel/Boosters/BoosterMoves").GetComponent<StartupBoosterCheckButton>();
			EventSystem.Click(moves.gameObject);
			Engine.Step(30);
			Assert.False(moves.Checked);
			Assert.Null(Shown<BoosterShopDialog>());
			Click(dialog, "Panel/DismissButton");

			PluginManager.TestSetVideoAvailable(true);
			Click(MapSteps.LevelItem(9), "");
			Click(dialog, "Panel/Boosters/BoosterMoves");
			Assert.True(moves.Checked);
			Assert.Contains(Exponea.TrackedEvents, tracked => tracked.Key == "ad_view" && (string)tracked.Value["action"] == "finished");

			// Play: the level's data is set at once (the gameplay scene itself is not this job's).
			Assert.True(EventSystem.Click(Find(dialog, "Panel/PlayButton")));
			Assert.Contains(BoosterType.STARTUP_ADDITIONAL_MOVES, LevelData.GetCurrent.GetBoostersByApplyTime(StartupBoosterBase.GetApplyTimeByType(BoosterType.STARTUP_ADDITIONAL_MOVES)));
			Assert.Equal(0, PlayerParams.GetBoosterCount(BoosterType.STARTUP_ADDITIONAL_MOVES));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ThreeMoveUndoAfterTheFreeOneRewindsOnlyAfterAWatchedAd()
		{
			PlayerParams.TutorialStage = 100;
			PlayerParams.AvailableLevelNum = 5;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Gameplay.GameplayTestSteps.StartLevel(5);
			Assert.True(Gameplay.GameplayTestSteps.WaitForPlay());
			var undo = Gameplay.GameplayScene.UndoButton;
			Assert.True(Gameplay.GameplayTestSteps.DragRow(0, 1));
			Assert.True(Gameplay.GameplayTestSteps.Click(undo));
			Engine.Step(90);
			string movesBefore = Gameplay.GameplayScene.MovesText.text;
			Assert.True(Gameplay.GameplayTestSteps.DragRow(0, 1));
			Assert.True(Gameplay.GameplayTestSteps.DragRow(1, 1));
			string movesAfter = Gameplay.GameplayScene.MovesText.text;
			Engine.Step(30);

			// No ad: the button in its video mode stays greyed out, the moves stay spent.
			Assert.False(undo.interactable);
			Gameplay.GameplayTestSteps.Click(undo);
			Engine.Step(30);
			Assert.Null(Shown<YesNoDialog>());
			Assert.Equal(movesAfter, Gameplay.GameplayScene.MovesText.text);

			// An ad there (the test's own call); the button looks again once the connection comes back.
			PluginManager.TestSetVideoAvailable(true);
			Application.internetReachability = NetworkReachability.NotReachable;
			Engine.Step();
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Engine.Step();
			Assert.True(undo.interactable);
			Assert.True(Gameplay.GameplayTestSteps.Click(undo));
			Engine.Step(30);
			Click(Shown<YesNoDialog>(), "Panel/Buttons/YesButton", 90);
			Assert.Equal(movesBefore, Gameplay.GameplayScene.MovesText.text);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
