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
	// M17: the free "+moves" startup booster of the level dialog comes only after a watched rewarded video (not after
	// one the player closed); the ads stand-in has none unless the test's own call makes one available. The undo
	// after a video is in UndoTests.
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

			// The player closes the video before its end: no booster, and the button may be pressed again.
			PluginManager.TestSetVideoAvailable(true, cancelledByPlayer: true);
			Click(MapSteps.LevelItem(9), "");
			Click(dialog, "Panel/Boosters/BoosterMoves");
			Assert.False(moves.Checked);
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
	}
}
