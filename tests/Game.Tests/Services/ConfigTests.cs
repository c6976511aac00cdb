/*
 * Checks that, once the startup check has placed the configs, the map config, every level it
 * lists, the game configs and the settings assets all load and agree. The map's locations are
 * matched against the map settings. Each listed level is then loaded through both
 * LoadFinalLevelConfig and LoadLevelConfig, and compared with its map entry and with the other
 * load. The remaining checks probe each loader with one field: positive, non-empty or not null.
 */
using System.Linq;
using Game.Base.Configs;
using SmartLocalization;
using UnityEngine;
using Xunit;

namespace Services
{
	// M18: the shipped XML game configs and levels (under persistentDataPath, and the level retry copies in
	// Resources) and the settings assets load into the objects the game reads, agreeing with each other.
	public class ConfigTests : ServicesTest
	{
		[Fact]
		public void ConfigsLevelsAndSettingsLoadAndAgree()
		{
			// The loaders read the files this check writes, so it has to run before any of them.
			PutConfigsInPlace();

			MapConfig map = ConfigLoader.LoadMapConfig();
			// Ordered sequences of (type, count) tuples are compared, so the locations must match
			// in order as well as in content. For example, a settings entry (Forest, 40) needs a
			// map location Forest with 40 levels at the same position.
			Assert.Equal(Settings.GetMapSettings().levelsCountPerLocation.Select(location => (location.locationType, location.levelsCount)),
				map.locations.Select(location => (location.locationType, location.levels.Count)));
			// Each ParamPair holds a level's file key and, in Value, its map params (round count
			// and level type).
			foreach (ParamPair level in map.locations.SelectMany(location => location.levels))
			{
				LevelConfig config = ConfigLoader.LoadFinalLevelConfig(level.Key);
				Assert.Equal(level.Value.roundsCount, config.rounds.Count);
				// The level key is the assertion message, so a failure names the level.
				Assert.True(config.enemyField.Length >= 3, level.Key);
				Assert.Equal(level.Value.levelType == LevelParams.LevelType.NIGHT, config.nightLevel);
				// Only the moves of each round are compared between the two loads, round by round.
				Assert.Equal(config.rounds.Select(round => round.moves), ConfigLoader.LoadLevelConfig(level.Key).rounds.Select(round => round.moves));
			}

			Assert.True(ConfigLoader.GetGameSettingsConfig().minutesForEnergieRestore > 0);
			Assert.True(ConfigLoader.GetDailyRewardConfig().rewardsByDays.Length >= 7);
			Assert.All(ConfigLoader.GetChestRewardConfig().rewards, reward => Assert.True(reward.starsNeeded > 0));
			QuestsRewardsConfig quests = ConfigLoader.GetQuestsConfig();
			// The quest lists are boxed into one object array so a single NotNull check covers
			// lists of different types.
			Assert.All(new object[] { quests.killEnemiesQuests, quests.startAttackQuests, quests.levelPassQuests, quests.createKnightsQuests, quests.matchKnightsQuests }, Assert.NotNull);
			Assert.All(new[] { ConfigLoader.GetEasyDifficultyConfig(), ConfigLoader.GetNormalDifficultyConfig(), ConfigLoader.GetHardDifficultyConfig() },
				difficulty => Assert.NotEmpty(difficulty.progressRanges));
			Assert.True(ConfigLoader.GetDynamicDifficultyConfig().maxTriesNum > 0);
			Assert.NotEmpty(ConfigLoader.GetNumOfTriesConfig().values);
			Assert.NotEmpty(ConfigLoader.GetShopConfig().packs);

			// Settings assets, their texts named by key in the language files.
			Assert.All(new[] { Settings.GetBaseEnemyUnitSettings().unitNameKey, Settings.GetWallUnitSettings().unitDescriptionKey,
				Settings.GetMightyUnitSettings().unitNameKey, Settings.GetSkeletonSettings().unitNameKey, Settings.GetNecromancerSettings().unitNameKey,
				Settings.GetWizardSettings().unitNameKey, Settings.GetMoveBlockerSettings().unitNameKey, Settings.GetPlayerSettings().unitDescriptionKeylvl3 },
				key => Assert.NotNull(LanguageManager.Instance.GetTextValue(key)));
			// A positive number or a non-empty list shows that the asset's data was read rather
			// than left at the type's default of 0 or null.
			Assert.True(Settings.GetTimingSettings().attackMoveSpeed > 0);
			Assert.True(Settings.GetStartValues().maxEnergieValueBase > 0);
			Assert.True(Settings.GetMeteorsBoosterSettings().meteorFallTime > 0);
			Assert.True(Settings.GetKillEnemiesStartupBoosterSettings().meteorFallTime > 0);
			Assert.NotEmpty(Settings.GetBoostersUnlockSettings().unlockLevels);
			Assert.NotEmpty(Settings.GetPaywallSettings().paywallLevels);
			Assert.NotNull(Settings.GetEffectsDescriptions());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
