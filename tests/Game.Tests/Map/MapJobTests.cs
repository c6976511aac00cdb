/*
 * Runs map-scene features end to end: the saved progress on the map, opening a level with a
 * startup booster, moving between locations, the daily reward and the all-levels-complete notice.
 * Each test places the player at a level, sets any saved values, then opens the map. It checks the
 * scene objects, dialogs and saved parameters that result.
 */
using System;
using System.Linq;
using Game.Base.Boosters;
using Game.Base.Boosters.Startup;
using Game.Base.Configs;
using Game.UI.Dialogs;
using Game.UI.Menu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Map
{
	// The map jobs (M1, M2, M3, M9, M21), each from the map scene as the game reaches it.
	public class MapJobTests : GameTest
	{
		/// <summary>
		/// Reads the sprite name on a level item's "Point" part, which marks the item as open or
		/// locked.
		/// </summary>
		static string PointSprite(int level) => MapSteps.Part(MapSteps.LevelItem(level), "Point").GetComponent<tk2dSprite>().CurrentSprite.name;
		/// <summary>
		/// Counts the star objects created under a level item.
		/// </summary>
		static int Stars(int level) => MapSteps.LevelItem(level).GetComponentsInChildren<tk2dSprite>().Count(sprite => sprite.name == "Star(Clone)");

		[Fact]
		public void M1_MapShowsSavedProgressOpenAndLockedLevelsStarsAndThePlayerAtTheCurrentLevel()
		{
			MapSteps.PlayerAt(4);
			PlayerParams.SetStarsForLevel(1, 3);
			PlayerParams.SetStarsForLevel(2, 2);
			// Saves the prefs, then resets the engine and the statics, so the map must read the
			// progress back from saved data rather than from memory.
			PlayerPrefs.Save();
			Engine.Reset();
			ResetGameStatics();

			MapSteps.Open();

			// The opened location shows 40 level items.
			Assert.Equal(40, MapScene.Map.GetComponentsInChildren<MapLevelItem>().Length);
			Assert.Equal(new[] { 3, 2, 0, 0, 0 }, Enumerable.Range(1, 5).Select(Stars));
			Assert.True(MapSteps.Part(MapSteps.LevelItem(2), "TwoStars").activeSelf);
			// With the player at level 4, levels 1 to 4 show the open sprite and level 5 the
			// locked one. The next assertion also turns off level 5's collider.
			Assert.Equal(new[] { "03_point", "03_point", "03_point", "03_point", "04_point" }, Enumerable.Range(1, 5).Select(PointSprite));
			Assert.False(MapSteps.LevelItem(5).GetComponent<BoxCollider>().enabled);
			var playerIcon = GameObject.Find("PlayerIcon(Clone)");
			// The player icon sits at a fixed offset from the current level's item.
			Assert.Equal(MapSteps.LevelItem(4).transform.position + new Vector3(4, 113, -10), playerIcon.transform.position);
			Assert.Equal(PlayerParams.Coins.ToString(), MapScene.CoinsText.text);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void M2_OpenALevelPickAStartupBoosterAndPlay()
		{
			MapSteps.PlayerAt(12);
			// Read before the map opens, so the count checked at the end shows exactly one aura
			// booster used by choosing it in the dialog.
			int auraBoosters = PlayerParams.GetBoosterCount(BoosterType.STARTUP_ATTACK_AURA);
			MapSteps.Open();

			EventSystem.Click(MapSteps.LevelItem(12).gameObject);
			Engine.Step(15);
			var dialog = UnityEngine.Object.FindObjectOfType<OpenLevelDialog>();
			Assert.True(dialog.Visible);
			EventSystem.Click(MapSteps.Part(dialog, "BoosterAura"));
			EventSystem.Click(MapSteps.Part(dialog, "PlayButton"));
			Assert.True(MapSteps.RunUntilLoaded("gameplay_scene"));

			Assert.Equal("gameplay_scene", SceneManager.GetActiveScene().name);
			Assert.Equal("12", ConfigLoader.loadedLevelName);
			Assert.Same(ConfigLoader.LastLoadedLevelConfig, LevelData.GetCurrent.LevelConfig);
			// Only the chosen aura booster is queued under its apply time for the loaded level.
			Assert.Equal(new[] { BoosterType.STARTUP_ATTACK_AURA }, LevelData.GetCurrent.GetBoostersByApplyTime(StartupBoosterBase.GetApplyTimeByType(BoosterType.STARTUP_ATTACK_AURA)));
			Assert.Equal(auraBoosters - 1, PlayerParams.GetBoosterCount(BoosterType.STARTUP_ATTACK_AURA));
			Assert.Equal(12, PlayerParams.LastLoadedLevelNum);
			Assert.True(PlayerParams.FinalLevelLoaded);
			Assert.Empty(Engine.Exceptions);
		}

		// The level dialog is kept for the next level: a level with fewer stars than the one before shows its own.
		[Fact]
		public void M2_TheKeptLevelDialogShowsEachLevelsOwnStars()
		{
			MapSteps.PlayerAt(4);
			PlayerParams.SetStarsForLevel(1, 3);
			MapSteps.Open();
			// Reads the sprite names of the dialog's three star images.
			string[] StarSprites(OpenLevelDialog dialog) => new[] { "Star1", "Star2", "Star3" }.Select(star => MapSteps.Part(dialog, star).GetComponent<Image>().sprite.name).ToArray();

			EventSystem.Click(MapSteps.LevelItem(1).gameObject);
			Engine.Step(15);
			var levelDialog = UnityEngine.Object.FindObjectOfType<OpenLevelDialog>();
			Assert.Equal(new[] { "star_full", "star_full", "star_full" }, StarSprites(levelDialog));
			EventSystem.Click(MapSteps.Part(levelDialog, "DismissButton"));
			Engine.Step(30);
			EventSystem.Click(MapSteps.LevelItem(3).gameObject);
			Engine.Step(15);
			// The same dialog instance is reused for level 3, which has no saved stars, so all
			// three stars must switch back to empty rather than keep level 1's full ones.
			Assert.Equal(new[] { "star_empty", "star_empty", "star_empty" }, StarSprites(levelDialog));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void M3_MoveToAnotherLocationThroughTheNavigationDialogAndThePassedPaywall()
		{
			// Level 42 is reached in the village location, so the map opens there with its item
			// present.
			MapSteps.PlayerAt(42);
			MapSteps.Open();
			Assert.Equal(LOCATION_TYPE.VILLAGE, MapLoader.LastLoadedLocation);
			Assert.NotNull(MapSteps.LevelItem(42));

			EventSystem.Click(MapScene.LocationsButton.gameObject);
			Engine.Step(15);
			var dialog = UnityEngine.Object.FindObjectOfType<NavigationDialog>();
			EventSystem.Click(MapSteps.Part(dialog, "Forest").GetComponentInChildren<Button>().gameObject);
			Assert.True(MapSteps.RunUntilLoaded("map"));
			Assert.Equal(LOCATION_TYPE.FOREST, MapLoader.LastLoadedLocation);
			// In the forest, level 40's point must not use the locked sprite.
			Assert.NotEqual("04_point", PointSprite(40));

			// Clicking the paywall item on the forest map loads the village again, where level 41
			// is found.
			EventSystem.Click(MapScene.Map.GetComponentInChildren<PaywallMapItem>().gameObject);
			Assert.True(MapSteps.RunUntilLoaded("map"));
			Assert.Equal(LOCATION_TYPE.VILLAGE, MapLoader.LastLoadedLocation);
			Assert.NotNull(MapSteps.LevelItem(41));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void M9_DailyRewardShownOnTheMapGrantsTodaysRewardAndMovesToTheNextDay()
		{
			MapSteps.PlayerAt(9);
			// The last reward was a day ago, so a reward is due when the map opens.
			PlayerParams.LastDailyRewardReceiveTime = DateTime.Now.AddDays(-1);
			int coins = PlayerParams.Coins;

			MapSteps.Open();

			var dialog = UnityEngine.Object.FindObjectOfType<DailyRewardDialog>();
			Assert.True(dialog.Visible);
			// The coins are granted and the day index moves on as the dialog shows, before Accept
			// is pressed; Accept only closes it and the coin label shows the new total.
			Assert.Equal(coins + 20, PlayerParams.Coins);
			Assert.Equal(1, PlayerParams.CurrentDailyRewardIndex);
			Assert.Equal(DateTime.Today, PlayerParams.LastDailyRewardReceiveTime.Date);
			EventSystem.Click(MapSteps.Part(dialog, "AcceptButton"));
			Engine.Step(15);
			Assert.False(dialog.Visible);
			Assert.Equal((coins + 20).ToString(), MapScene.CoinsText.text);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void M21_AllLevelsCompleteNoticeOncePerRun()
		{
			// Level 121 places the player in the hills location with the notice shown on the first
			// opening.
			MapSteps.PlayerAt(121);
			MapSteps.Open();
			Assert.Equal(LOCATION_TYPE.HILLS, MapLoader.LastLoadedLocation);
			var dialog = UnityEngine.Object.FindObjectOfType<AllLevelsCompleteDialog>();
			Assert.True(dialog.Visible);

			EventSystem.Click(MapSteps.Part(dialog, "AcceptButton"));
			// Going back to the map in the same run must not show the notice again.
			ScenesNavigator.GoToMapScene();
			Assert.True(MapSteps.RunUntilLoaded("map"));
			Assert.Null(UnityEngine.Object.FindObjectOfType<AllLevelsCompleteDialog>());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
