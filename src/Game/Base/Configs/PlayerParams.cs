/*
 * Keeps the player's saved progress, economy and settings in static properties backed by
 * PlayerPrefs and PlayerPrefsElite. Most values are read from prefs on first access, cached in a
 * static field marked by NOT_INITIALIZED or null, and written straight back on every set. The
 * energy system uses Energie, MaxEnergie, NextEnergieRestoreTime and an optional endless-energy
 * period: ConsumeEnergie starts the restore timer, TryRestoreEnergie adds lives as intervals pass,
 * and the notifications are updated when energy changes. Rewards from the daily and chest configs
 * are routed through ReceiveReward into coins, energy or boosters, and the events tell listeners
 * when counts change. The tutorial step is kept in memory and saved only when a tutorial is marked
 * as passed; a snapshot of it lets ResetGlobalTutorialStep roll it back.
 */
using System;
using UnityEngine;
using System.Text;
using Game.Utils;
using Game.Base.Boosters;
using System.Collections.Generic;
using Game.Behaviour;
using Game.Base;
using Game.ExternalServices;
using Game.ExternalServices.Facebook;
using Game.ExternalServices.Notifications;
using UnityEngine.Assertions;

namespace Game.Base.Configs
{
    /// <summary>
    /// Every member is static, so each cached field is one process-wide copy of a saved value. Once
    /// a value is cached, a change made to its prefs key outside these properties is not seen until
    /// the process restarts.
    /// </summary>
    public static class PlayerParams
    {
        public delegate void BoosterPurchasedDelegate(BoosterType boosterType);

        /// <summary>
        /// Raised by AddBooster and SubstractBooster after the new count has been cached and
        /// persisted, with the booster type that changed.
        /// </summary>
        public static event BoosterPurchasedDelegate BoosterCountChanged;
        /// <summary>
        /// Raised by AddCoins and SubstractCoins only; the private Coins setter does not raise it
        /// on its own.
        /// </summary>
        public static event Action CoinsCountChanged;
        /// <summary>
        /// Raised by SetEndlessEnergie only when, after the write, an endless period is active,
        /// which is after energy has been refilled.
        /// </summary>
        public static event Action AddedEndlessEnergie;

        /// <summary>
        /// Stars per level, indexed by level number minus one; loaded on the first GetStarsForLevel
        /// or SetStarsForLevel call.
        /// </summary>
        private static int[] stars;
        private static bool finalLevelLoaded;
        private static int loadedLevelNum;
        /// <summary>
        /// Null until LastDailyRewardReceiveTime is first read or set.
        /// </summary>
        private static DateTime? lastDailyRewardTime;
        private static DateTime? energieRestoreTime;
        /// <summary>
        /// Booster counts keyed by "booster" plus the enum name; each key is added the first time
        /// GetBoosterCount sees that type.
        /// </summary>
        private static Dictionary<string, int> boosters;
        /// <summary>
        /// Best score per level number; filled by LoadScores on the first SetScores or GetScores
        /// call.
        /// </summary>
        private static Dictionary<int, int> scores;
        /// <summary>
        /// Number of tries per level number; created and filled only by GetTriesNum.
        /// </summary>
        private static Dictionary<int, int> numOfTries;
        private static DateTime? paywallEndTime;
        /// <summary>
        /// Snapshot of the tutorial step that ResetGlobalTutorialStep restores; refreshed by
        /// SaveGlobalTutorialStepNum, SaveTemporaryTutorialStep and the first load of
        /// GlobalTutorialStep.
        /// </summary>
        private static int temporaryGlobalTutorialStep;


        #region final
        /// <summary>
        /// ChestRewardAvailalbe compares with greater-than, so chests open from level 10.
        /// </summary>
        public const int CHEST_REWARD_AVAILABLE_LEVEL = 9;
        public const int MAXIMUM_LEVELS_AVAILABLE = 120;
        /// <summary>
        /// MaxEnergie switches to this value on first load when the "three_lives_forever" in-app
        /// purchase is found.
        /// </summary>
        public const int MAXIMUM_LIFES_TOTAL = 8;

        public static bool FacebookWasConnected
        {
            get
            {
                // Null marks the flag as not yet loaded, so prefs are read once per process.
                if (facebookWasConnected == null)
                {
                    facebookWasConnected = PlayerPrefsElite.GetBoolean("facebook_was_connected");
                    // When the plain key "facebookWasConnected" exists but the value under
                    // "facebook_was_connected" fails VerifyBoolean, the flag is forced to true and
                    // written back, so later reads verify.
                    if (PlayerPrefs.HasKey("facebookWasConnected") && !PlayerPrefsElite.VerifyBoolean("facebook_was_connected"))
                    {
                        facebookWasConnected = true;
                        PlayerPrefsElite.SetBoolean("facebook_was_connected", facebookWasConnected.Value);
                    }
                }
                return facebookWasConnected.Value;
            }
            set
            {
                facebookWasConnected = value;
                PlayerPrefsElite.SetBoolean("facebook_was_connected", value);
            }
        }
        private static bool? facebookWasConnected;

        public static float PreviousAttackSpeed
        {
            get
            {
                // NOT_INITIALIZED is -1, so the stored value is reread only until a value other
                // than -1 is cached; the default when never saved is 1.0.
                if (previousAttackSpeed == NOT_INITIALIZED)
                {
                    previousAttackSpeed = PlayerPrefs.GetFloat("attack_speed", 1.0f);
                }
                return previousAttackSpeed;
            }
            set
            {
                previousAttackSpeed = value;
                PlayerPrefs.SetFloat("attack_speed", previousAttackSpeed);
            }
        }

        public static bool WaveTutorialComplete
        {
            get
            {
                return PlayerPrefsElite.GetBoolean(ADDITIONAL_WAVE_TUTORIAL_COMPLETE);
            }
            set
            {
                PlayerPrefsElite.SetBoolean(ADDITIONAL_WAVE_TUTORIAL_COMPLETE, value);
            }
        }
        /// <summary>
        /// The seed is stored with plain PlayerPrefs and reads as 0 when never saved.
        /// </summary>
        public static int PreviousRandomSeed
        {
            get
            {
                return PlayerPrefs.GetInt("previous_seed", 0);
            }
            set
            {
                PlayerPrefs.SetInt("previous_seed", value);
            }
        }
        /// <summary>
        /// ForceSeed, like the other auto-properties here, lives only in memory and is not saved.
        /// </summary>
        public static bool ForceSeed { get; set; }

        /// <summary>
        /// Each of these caches starts at NOT_INITIALIZED and is filled from prefs by its property
        /// getter on first read.
        /// </summary>
        private static int energieValue = NOT_INITIALIZED;
        private static int currentLevel = NOT_INITIALIZED;
        private static int maxEnergie = NOT_INITIALIZED;
        private static int coins = NOT_INITIALIZED;
        private static int starsForChestReward = NOT_INITIALIZED;
        private static int currentDailyReward = NOT_INITIALIZED;
        private static int currentChestRewardIndex = NOT_INITIALIZED;
        private static int tutorialNumber = NOT_INITIALIZED;
        private static int globalTutorialStepNum = NOT_INITIALIZED;
        private static float previousAttackSpeed = NOT_INITIALIZED;
        /// <summary>
        /// Size of the stars array created when no verified stars array is stored.
        /// </summary>
        private const int LEVELS_COUNT = 300;
        private const int NOT_INITIALIZED = -1;
        private const string ENERGIE_PARAM_NAME = "energie";
        private const string CURRENT_LEVEL_PARAM_NAME = "curlevel";
        private const string STARS_PARAM_NAME = "stars";
        private const string NEXT_ENERGIE_RESTORE_PARAM_NAME = "nextrestore";
        private const string MAX_ENERGIE_PARAM_NAME = "max_energy";
        private const string COINS_PARAM_NAME = "coins";
        private const string BOOSTER_NAME_BASE = "booster";
        private const string SCORES_NAME = "scores";
        private const string STARS_CHEST_REWARD = "stars_chest_reward";
        private const string DAILY_REWARD_NUM_PARAM_NAME = "daily_reward_num";
        private const string CHEST_REWARD_NUM_PARAM_NAME = "chest_reward_num";
        private const string LAST_DAILY_REWARD_RECEIVE_TIME_PARAM_NAME = "daily_reward_receive_time";
        private const string TUTORIAL_NUMBER_PARAM = "tutorial";
        private const string UNIT_TUTORIAL_PARAM_NAME_BASE = "unit_tutorial_";
        private const string TUTORIAL_ENABLED_PARAM_NAME = "tutorial_enabled";
        private const string PAYWALL_END_TIME_PARAM_NAME = "paywall_end_time";
        private const string PAYWALL_FRIENDS_PARAM_NAME = "paywall_friends";
        private const string SOUND_ENABLED = "sound_enabled";
        private const string MUSIC_ENABLED = "music_enabled";
        private const string UNDO_TUTOIRAL_COMPLETE = "undo_tutorial_complete";
        private const string ADDITIONAL_WAVE_TUTORIAL_COMPLETE = "wave_tutorial_complete";
        private const string NUM_OF_TRIES_PARAM = "num_of_tries";
        private const string LAST_WEB_UPDATE_CHECK_TIME = "web_update_check_time";


        public static bool UndoTutorialComplete
        {
            get
            {

                // Only a stored 1 counts as complete; a missing key reads as 0.
                return PlayerPrefs.GetInt(UNDO_TUTOIRAL_COMPLETE, 0) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(UNDO_TUTOIRAL_COMPLETE, value ? 1 : 0);
            }
        }
        public static bool QuestsTutorialAvailable
        {
            get
            {
                // Defaults to true when the key was never written.
                return PlayerPrefsElite.GetBoolean("quests_tutorial_available", true);
            }
            set
            {
                PlayerPrefsElite.SetBoolean("quests_tutorial_available", value);
            }
        }
        public static bool SoundEnabled
        {
            get
            {
                // Sound and music default to on; any nonzero stored int reads as on.
                return PlayerPrefs.GetInt(SOUND_ENABLED, 1) != 0;
            }
            set
            {
                PlayerPrefs.SetInt(SOUND_ENABLED, value ? 1 : 0);
            }
        }
        public static bool MusicEnabled
        {
            get
            {
                return PlayerPrefs.GetInt(MUSIC_ENABLED, 1) != 0;
            }
            set
            {
                PlayerPrefs.SetInt(MUSIC_ENABLED, value ? 1 : 0);
            }
        }

        public static bool TutorialEnabled
        {
            get
            {
                // Defaults to enabled; only a stored value of exactly 1 counts as enabled.
                return PlayerPrefs.GetInt(TUTORIAL_ENABLED_PARAM_NAME, 1) ==1;
            }
            set
            {
                PlayerPrefs.SetInt(TUTORIAL_ENABLED_PARAM_NAME, value ? 1 : 0);
            }
        }

        public static int TutorialStage
        {
            get
            {
                // Defaults to stage 1 when never saved.
                if (tutorialNumber == NOT_INITIALIZED)
                {
                    tutorialNumber = PlayerPrefs.GetInt(TUTORIAL_NUMBER_PARAM, 1);
                }
                return tutorialNumber;
            }
            // Besides the stage, the setter saves the in-memory global tutorial step and flushes
            // PlayerPrefs to disk immediately.
            set
            {
                tutorialNumber = value;
                PlayerPrefs.SetInt(TUTORIAL_NUMBER_PARAM, tutorialNumber);
                SaveGlobalTutorialStepNum();
                PlayerPrefs.Save();
            }
        }

        public static int AvailableLevelNum
        {
            get
            {
                // Loaded once; a stored value that fails VerifyInt is replaced by level 1 and
                // written back, and a verified value below 1 is raised to 1 in the cache only.
                if (currentLevel == NOT_INITIALIZED)
                {
                    currentLevel = PlayerPrefsElite.GetInt(CURRENT_LEVEL_PARAM_NAME);
                    if (!PlayerPrefsElite.VerifyInt(CURRENT_LEVEL_PARAM_NAME))
                    {
                        currentLevel = 1;
                        PlayerPrefsElite.SetInt(CURRENT_LEVEL_PARAM_NAME, currentLevel);
                    }
                    if (currentLevel < 1)
                        currentLevel = 1;
                }
                // While a paywall object exists the reported level is one lower; for example, a
                // stored level 21 reads as 20 until the paywall is gone.
                if (Paywall.ActivePaywal != null)
                {
                    return currentLevel - 1;
                }
                return currentLevel;
            }
            set
            {
                // Values below 1 are logged and ignored, leaving the cached and stored level
                // unchanged.
                if (value < 1)
                {
                    Debug.LogError("Wrong level num");
                    return;
                }
                currentLevel = value;
                // The new level is posted as the score before it is saved; if the level has a
                // paywall, a paywall ending settings.durationHours from now is created.
                FacebookManager.PostScores(currentLevel);
                PlayerPrefsElite.SetInt(CURRENT_LEVEL_PARAM_NAME, value);
                if (Paywall.PaywallForLevelAvailable(currentLevel))
                {
                    PaywallSettings settings = Settings.GetPaywallSettings();
                    Paywall.Create(DateTime.Now.AddHours(settings.durationHours));
                }
            }
        }

        public static int Coins
        {
            get
            {
                // When the stored coins fail VerifyInt, the start coin count from Settings is used
                // and saved.
                if (coins == NOT_INITIALIZED)
                {
                    coins = PlayerPrefsElite.GetInt(COINS_PARAM_NAME);
                    if (!PlayerPrefsElite.VerifyInt(COINS_PARAM_NAME))
                    {
                        coins = Settings.GetStartValues().startCoinsCount;
                        PlayerPrefsElite.SetInt(COINS_PARAM_NAME, coins);
                    }
                }
                return coins;
            }
            private set
            {
                // A negative value is only logged; it is still cached and persisted.
                coins = value;
                if (coins < 0)
                {
                    Debug.LogError("coins less than 0!");
                }
                PlayerPrefsElite.SetInt(COINS_PARAM_NAME, coins);
            }
        }

        /// <summary>
        /// Returns false and leaves the balance unchanged if it would go below zero; for example,
        /// 30 coins minus 50 fails, while 30 minus 30 leaves 0 and raises CoinsCountChanged.
        /// </summary>
        public static bool SubstractCoins(int value)
        {
            if (Coins - value < 0)
            {
                Debug.LogError("coins can't be less than zero");
                return false;
            }
            Coins -= value;
            if (CoinsCountChanged != null)
            {
                CoinsCountChanged();
            }
            return true;
        }
        /// <summary>
        /// No sign check is made here, so a negative value lowers the balance through the private
        /// setter, which only logs below zero.
        /// </summary>
        public static void AddCoins(int value)
        {
            Coins += value;
            if (CoinsCountChanged != null)
            {
                CoinsCountChanged();
            }
        }

        /// <summary>
        /// Resets the level to 1 and clears all stars, persisting both; coins, boosters, scores and
        /// tries are not touched.
        /// </summary>
        public static void ResetProgress()
        {
            AvailableLevelNum = 1;
            stars = new int[LEVELS_COUNT];
            PlayerPrefsElite.SetIntArray(STARS_PARAM_NAME, stars);
        }

        public static int GetStarsForLevel(int levelNum)
        {
            // On first use the stored array is taken only if it passes VerifyArray; otherwise
            // every level starts at zero stars.
            if (stars == null)
            {
                if (PlayerPrefsElite.VerifyArray(STARS_PARAM_NAME))
                {
                    stars = PlayerPrefsElite.GetIntArray(STARS_PARAM_NAME);
                }
                else stars = new int[LEVELS_COUNT];
            }
            // levelNum is 1-based; a level past the end of the array reads as 0 stars rather than
            // throwing.
            if (levelNum > stars.Length)
                return 0;
            return stars[levelNum - 1];
        }

        /// <summary>
        /// Unlike the getter, there is no length check, and the whole array is written back on
        /// every call.
        /// </summary>
        public static void SetStarsForLevel(int levelNum, int starsCount)
        {
            if (stars == null)
            {
                if (PlayerPrefsElite.VerifyArray(STARS_PARAM_NAME))
                {
                    stars = PlayerPrefsElite.GetIntArray(STARS_PARAM_NAME);
                }
                else stars = new int[LEVELS_COUNT];
            }
            stars[levelNum - 1] = starsCount;
            PlayerPrefsElite.SetIntArray(STARS_PARAM_NAME, stars);
        }

        /// <summary>
        /// FinalLevelLoaded and LastLoadedLevelNum are plain in-memory values and are not saved.
        /// </summary>
        public static bool FinalLevelLoaded
        {
            get { return finalLevelLoaded; }
            set { finalLevelLoaded = value; }
        }

        public static int LastLoadedLevelNum
        {
            get { return loadedLevelNum; }
            set { loadedLevelNum = value; }
        }

        public static int MaxEnergie
        {
            get
            {
                if (maxEnergie == NOT_INITIALIZED)
                {
                    // A stored value that fails VerifyInt falls back to the base maximum from the
                    // start values and is saved.
                    maxEnergie = PlayerPrefsElite.GetInt(MAX_ENERGIE_PARAM_NAME);
                    if (!PlayerPrefsElite.VerifyInt(MAX_ENERGIE_PARAM_NAME))
                    {
                        maxEnergie = Settings.GetStartValues().maxEnergieValueBase;
                        PlayerPrefsElite.SetInt(MAX_ENERGIE_PARAM_NAME, maxEnergie);
                    }
                    // Only on the first load: if the maximum is still the base value and the
                    // purchase is found, the setter raises and persists it as MAXIMUM_LIFES_TOTAL.
                    if (maxEnergie == Settings.GetStartValues().maxEnergieValueBase && PluginManager.IsInappBought("three_lives_forever"))
                    {
                        MaxEnergie = MAXIMUM_LIFES_TOTAL;
                    }
                }
                return maxEnergie;
            }
            set
            {
                maxEnergie = value;
                PlayerPrefsElite.SetInt(MAX_ENERGIE_PARAM_NAME, maxEnergie);
            }
        }
        public static DateTime NextEnergieRestoreTime
        {
            get
            {
                // With full energy there is nothing to restore, so the current time is returned
                // without reading or clamping the stored value.
                if (Energie == MaxEnergie)
                {
                    return DateTime.Now;
                }
                if (energieRestoreTime == null)
                {
                    // A missing key parses as the current time, so a player who never started a
                    // timer is due immediately.
                    energieRestoreTime = DateTime.Parse(PlayerPrefs.GetString(NEXT_ENERGIE_RESTORE_PARAM_NAME, DateTime.Now.ToString()));
                }

                // A stored time more than 24 hours ahead is clamped to now plus 24 hours and
                // saved, which limits the effect of a changed device clock.
                energieRestoreTime = CheckTimer(energieRestoreTime.Value, NEXT_ENERGIE_RESTORE_PARAM_NAME, 24);
                return energieRestoreTime.Value;
            }
            set
            {
                energieRestoreTime = value;
                // Stored through DateTime.ToString and read back with DateTime.Parse, both using
                // the current culture.
                PlayerPrefs.SetString(NEXT_ENERGIE_RESTORE_PARAM_NAME, value.ToString());
                PlayerPrefs.Save();
            }
        }

        public static int Energie
        {
            get
            {
                if (energieValue == NOT_INITIALIZED)
                {
                    // When no energy was ever saved, the player starts at the maximum.
                    energieValue = PlayerPrefs.GetInt(ENERGIE_PARAM_NAME, MaxEnergie);
                }
                return energieValue;
            }
            private set
            {
                int prevValue = energieValue;
                energieValue = value;
                // Saved and flushed immediately on every set.
                PlayerPrefs.SetInt(ENERGIE_PARAM_NAME, energieValue);
                PlayerPrefs.Save();
                // Notifications are rescheduled only when the value actually changed.
                if (prevValue != energieValue)
                {
                    Debug.Log("update notifications on energie change");
                    NotificationsManager.UpdateNotifications();
                }
            }
        }

        public static bool IsEndlessEnergie
        {
            get
            {
                // Both parts of the period are loaded together on the first read; when the start
                // key fails VerifyString, both are set to default values and saved.
                if (endlessEnergieStartTime == null)
                {
                    string startTimeKey = "endless_energie_start_time";
                    string durationKey = "endless_energie_duration";
                    if (!PlayerPrefsElite.VerifyString(startTimeKey))
                    {
                        // A default DateTime plus a zero TimeSpan lies far in the past, so a fresh
                        // player has no endless period.
                        endlessEnergieStartTime = new DateTime();
                        endlessEnergieDuration = new TimeSpan();

                        PlayerPrefsElite.SetString(startTimeKey, endlessEnergieStartTime.ToString());
                        PlayerPrefsElite.SetString(durationKey, endlessEnergieDuration.ToString());
                    }
                    else
                    {
                        endlessEnergieStartTime = DateTime.Parse(PlayerPrefsElite.GetString(startTimeKey));
                        endlessEnergieDuration = TimeSpan.Parse(PlayerPrefsElite.GetString(durationKey));
                    }
                }
                // The nullable sum is null only if a part is null, which the load above prevents;
                // the period counts as active only while its end lies ahead of now.
                DateTime? expireTime = endlessEnergieStartTime + endlessEnergieDuration;
                return (expireTime != null && expireTime > DateTime.Now);
            }
        }
        /// <summary>
        /// Returns the default DateTime when no period is active, so callers should check
        /// IsEndlessEnergie first.
        /// </summary>
        public static DateTime EndlessEnergieEndTime
        {
            get
            {
                if (IsEndlessEnergie)
                {
                    return endlessEnergieStartTime.Value + endlessEnergieDuration.Value;
                }
                return new DateTime();
            }
        }
        /// <summary>
        /// startTime is used only when no period is active. Example: a period starting at 10:00 for
        /// 60 minutes, extended at 10:30 by 30 minutes, now ends at 11:30.
        /// </summary>
        public static void SetEndlessEnergie(DateTime startTime, TimeSpan duration)
        {
            string startTimeKey = "endless_energie_start_time";
            string durationKey = "endless_energie_duration";
            // While a period is active, its duration is extended, so it is lengthened from its
            // original start. The persisted strings hold the same start and duration as the cache.
            if (IsEndlessEnergie)
            {
                endlessEnergieDuration += duration;
            }
            else
            {
                endlessEnergieDuration = duration;
                endlessEnergieStartTime = startTime;
            }
            PlayerPrefsElite.SetString(startTimeKey, endlessEnergieStartTime.ToString());
            PlayerPrefsElite.SetString(durationKey, endlessEnergieDuration.ToString());

            //unlimited energie granted, so recover energie:
            if (IsEndlessEnergie)
            {
                Energie = MaxEnergie;
                NextEnergieRestoreTime = DateTime.Now;
                if (AddedEndlessEnergie != null)
                {
                    AddedEndlessEnergie();
                }
            }
        }
        /// <summary>
        /// Both stay null until IsEndlessEnergie first runs; SetEndlessEnergie reads
        /// IsEndlessEnergie before using them, so they are loaded before the += extension.
        /// </summary>
        static DateTime? endlessEnergieStartTime;
        static TimeSpan? endlessEnergieDuration;

        public static DateTime LastDailyRewardReceiveTime
        {
            get
            {
                // A missing key reads as DateTime.MinValue, so a new player has never received a
                // daily reward.
                if (lastDailyRewardTime == null)
                {
                    lastDailyRewardTime = DateTime.Parse(PlayerPrefs.GetString(LAST_DAILY_REWARD_RECEIVE_TIME_PARAM_NAME, DateTime.MinValue.ToString()));
                }

                // A time more than 48 hours ahead is clamped to now plus 48 hours and saved.
                lastDailyRewardTime = CheckTimer(lastDailyRewardTime.Value, LAST_DAILY_REWARD_RECEIVE_TIME_PARAM_NAME, 48);
                return lastDailyRewardTime.Value; 
            }
            set
            {
                lastDailyRewardTime = value;
                PlayerPrefs.SetString(LAST_DAILY_REWARD_RECEIVE_TIME_PARAM_NAME, value.ToString());
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Each config type has its own key suffix; a type never checked reads as
        /// DateTime.MinValue, so any interval since then has passed.
        /// </summary>
        public static DateTime GetLastWebUpdateCheckTime(string configType)
        {
            string key = LAST_WEB_UPDATE_CHECK_TIME + configType;
            DateTime result = DateTime.Parse(PlayerPrefs.GetString(key, DateTime.MinValue.ToString()));
            return result;
        }        

        public static void SetLastWebUpdateCheckTime(string configType, DateTime time)
        {
            PlayerPrefs.SetString(LAST_WEB_UPDATE_CHECK_TIME + configType, time.ToString());
            PlayerPrefs.Save();
        }

        public static int StarsForChestReward
        {
            get
            {
                // A stored count that fails VerifyInt is reset to 0 and saved.
                if (starsForChestReward == NOT_INITIALIZED)
                {
                    starsForChestReward = PlayerPrefsElite.GetInt(STARS_CHEST_REWARD);
                    if (!PlayerPrefsElite.VerifyInt(STARS_CHEST_REWARD))
                    {
                        starsForChestReward = 0;
                        PlayerPrefsElite.SetInt(STARS_CHEST_REWARD, 0);
                    }
                }
                return starsForChestReward;
            }
            set
            {
                starsForChestReward = value;
                // Negative counts are only logged; they are still saved.
                if (starsForChestReward < 0)
                {
                    Debug.LogError("coins less than 0!");
                }
                PlayerPrefsElite.SetInt(STARS_CHEST_REWARD, starsForChestReward);
            }
        }

        public static int CurrentDailyRewardIndex
        {
            get
            {
                // Compares calendar dates. If the last reward was two or more days back, for
                // example Monday to Wednesday, the streak restarts at index 0 through the private
                // setter, which saves it; Monday to Tuesday keeps the index.
                if ((DateTime.Now.Date - LastDailyRewardReceiveTime.Date).Days > 1)
                {
                    CurrentDailyRewardIndex = 0;
                }
                else if (currentDailyReward == NOT_INITIALIZED)
                {
                    // On the first read within the streak, a stored index that fails VerifyInt
                    // becomes 0 and is saved.
                    currentDailyReward = PlayerPrefsElite.GetInt(DAILY_REWARD_NUM_PARAM_NAME);
                    if (!PlayerPrefsElite.VerifyInt(DAILY_REWARD_NUM_PARAM_NAME))
                    {
                        currentDailyReward = 0;
                        PlayerPrefsElite.SetInt(DAILY_REWARD_NUM_PARAM_NAME, currentDailyReward);
                    }
                }
                return currentDailyReward;
            }
            private set
            {
                currentDailyReward = value;
                if (currentDailyReward < 0)
                {
                    Debug.LogError("reward num less than 0!");
                }
                PlayerPrefsElite.SetInt(DAILY_REWARD_NUM_PARAM_NAME, currentDailyReward);
            }
        }

        public static int CurrentChestRewardIndex
        {
            get
            {
                // A stored index that fails VerifyInt starts at 0 and is saved.
                if (currentChestRewardIndex == NOT_INITIALIZED)
                {
                    currentChestRewardIndex = PlayerPrefsElite.GetInt(CHEST_REWARD_NUM_PARAM_NAME);
                    if (!PlayerPrefsElite.VerifyInt(CHEST_REWARD_NUM_PARAM_NAME))
                    {
                        currentChestRewardIndex = 0;
                        PlayerPrefsElite.SetInt(CHEST_REWARD_NUM_PARAM_NAME, currentChestRewardIndex);
                    }
                }
                return currentChestRewardIndex;
            }
            private set
            {
                currentChestRewardIndex = value;
                if (currentChestRewardIndex < 0)
                {
                    Debug.LogError("reward num less than 0!");
                }
                PlayerPrefsElite.SetInt(CHEST_REWARD_NUM_PARAM_NAME, currentChestRewardIndex);
            }
        }

        public static bool ChestRewardAvailalbe
        {
            get
            {
                // Uses AvailableLevelNum, so an active paywall lowers the level used for this
                // check by one.
                return (AvailableLevelNum > CHEST_REWARD_AVAILABLE_LEVEL);
            }
        }

        public static bool DailyRewardAvailable
        {
            get
            {
                // Daily rewards stay off through level 6; after that one is available once the
                // calendar date has changed since the last receipt.
                if (AvailableLevelNum <= 6)
                {
                    return false;
                }
                return (DateTime.Now.Date - LastDailyRewardReceiveTime.Date).Days > 0;
            }
        }

        public static bool IsBoosterTutorialAvailable(BoosterType boosterType)
        {
            if (!TutorialEnabled)
            {
                return false;
            }
            // Each booster has its own flag keyed by its enum name; the tutorial stays available
            // until the flag is set to 1, and never shows when tutorials are disabled.
            bool unlockStatus = PlayerPrefs.GetInt("booster_unlock_" + boosterType.ToString("g"), 0) == 1;
            return !unlockStatus;
        }

        /// <summary>
        /// Marking a booster tutorial also saves the global tutorial step and flushes PlayerPrefs
        /// to disk.
        /// </summary>
        public static void SetBoosterTutorialPassed(BoosterType boosterType, bool passed)
        {
            PlayerPrefs.SetInt("booster_unlock_" + boosterType.ToString("g"), passed ? 1 : 0);
            SaveGlobalTutorialStepNum();
            PlayerPrefs.Save();
        }

        public static bool IsUnitTutorialAvailable<T>(T unitType) where T : Unit
        {
            if (!TutorialEnabled)
            {
                return false;
            }
            // The check uses the runtime type with exact equality, so only an instance whose type
            // is EnemyUnit itself is excluded.
            if (unitType.GetType() == typeof(EnemyUnit))
            {
                return false;
            }
            // The flag is keyed by the runtime type name; the tutorial counts as available until
            // that flag is 1.
            bool unlockStatus = PlayerPrefs.GetInt(UNIT_TUTORIAL_PARAM_NAME_BASE + unitType.GetType().Name, 0) == 1 ? false : true;
            return unlockStatus;
        }

        public static void SetUnitTutorialPassed(string unitTypeName, bool passed)
        {
            // unitTypeName must match the runtime type name that IsUnitTutorialAvailable builds
            // its key from. Unlike SetBoosterTutorialPassed, this does not flush PlayerPrefs.
            PlayerPrefs.SetInt(UNIT_TUTORIAL_PARAM_NAME_BASE + unitTypeName, passed ? 1 : 0);
            SaveGlobalTutorialStepNum();
        }

        public static void SetGamplayTutorialPassed(TutorialMain.PlayerTutorialEventType tutorialType, bool passed)
        {
            // The key is the enum name of the event type, the same key
            // GetCustomTutorialEventPassed reads.
            PlayerPrefs.SetInt(tutorialType.ToString(), passed ? 1 : 0);
            SaveGlobalTutorialStepNum();
        }

        
        /// <summary>
        /// Persists the in-memory step and makes it the new rollback point, so
        /// ResetGlobalTutorialStep cannot undo progress made before a tutorial was marked passed.
        /// </summary>
        private static void SaveGlobalTutorialStepNum()
        {
            Debug.Log("save global tutorial step " + globalTutorialStepNum);
            PlayerPrefs.SetInt("global_tutorial_num", globalTutorialStepNum);
            temporaryGlobalTutorialStep = GlobalTutorialStep;
        }

        public static bool GetCustomTutorialEventPassed(TutorialMain.PlayerTutorialEventType tutorialType)
        {
            // With tutorials disabled every custom event counts as passed, so callers skip it.
            if (!TutorialEnabled)
            {
                return true;
            }
            return PlayerPrefs.GetInt(tutorialType.ToString(), 0) == 1;
        }

        public static void ReceiveCurrentDailyReward()
        {
            // The receive time is set first, so reading CurrentDailyRewardIndex below sees zero
            // days elapsed and does not reset the streak in the middle of this call.
            LastDailyRewardReceiveTime = DateTime.Now;

            Reward reward = ConfigLoader.GetDailyRewardConfig().rewardsByDays[CurrentDailyRewardIndex];
            foreach (var contents in reward.rewardContents)
            {
                ReceiveReward(contents.rewardType, contents.rewardCount);
            }
            // The index wraps after seven rewards; for example, after index 6 is granted the next
            // reward is index 0.
            CurrentDailyRewardIndex++;
            if (CurrentDailyRewardIndex >= 7)
            {
                CurrentDailyRewardIndex = 0;
            }

            NotificationsManager.UpdateNotifications();
        }

        public static void ReceiveCurrentChestReward()
        {
            // Grants the reward at the current index, then advances it and wraps it at the
            // config's RewardsCount; the collected stars counter is reset to zero afterwards.
            ReceiveChestReward(ConfigLoader.GetChestRewardConfig().GetRewardByIndex(CurrentChestRewardIndex));
            CurrentChestRewardIndex++;
            if (CurrentChestRewardIndex >= ConfigLoader.GetChestRewardConfig().RewardsCount)
            {
                CurrentChestRewardIndex = 0;
            }
            StarsForChestReward = 0;
        }

        /// <summary>
        /// Grants every content entry of the given chest reward without touching the chest index or
        /// stars.
        /// </summary>
        public static void ReceiveChestReward(ChestReward chestReward)
        {
            foreach (var contents in chestReward.reward.rewardContents)
            {
                ReceiveReward(contents.rewardType, contents.rewardCount);
            }
        }

        private static void ReceiveReward(ShopConfig.PurchaseType rewardType, int rewardCount)
        {
            switch (rewardType)
            {
                case ShopConfig.PurchaseType.COINS:
                    AddCoins(rewardCount);
                    break;
                case ShopConfig.PurchaseType.ENERGIE:
                    // Energy rewards are dropped when energy is already full and are capped at the
                    // maximum otherwise; for example, 3 of 5 plus 4 becomes 5.
                    if (Energie != MaxEnergie)
                    {
                        if (Energie + rewardCount > maxEnergie)
                            Energie = MaxEnergie;
                        else
                            Energie += rewardCount;
                    }
                    break;
                case ShopConfig.PurchaseType.ENDLESS_ENERGIE:
                    // The reward count is taken as minutes, since TimeSpan(hours, minutes,
                    // seconds) gets it as its second argument.
                    SetEndlessEnergie(DateTime.Now, new TimeSpan(0, rewardCount, 0));
                    break;
                // Every other purchase type must map to a booster; an unmapped type throws
                // NotImplementedException.
                default:
                    BoosterType boosterType;
                    switch (rewardType)
                    {
                        case Configs.ShopConfig.PurchaseType.TRAINING_BOOSTER: boosterType = BoosterType.TRAINING; break;
                        case Configs.ShopConfig.PurchaseType.COLORING_BOOSTER: boosterType = BoosterType.COLORING; break;
                        case Configs.ShopConfig.PurchaseType.UNION_BOOSTER: boosterType = BoosterType.UNION; break;
                        case Configs.ShopConfig.PurchaseType.LIGHTING_BOOSTER: boosterType = BoosterType.LIGHTING; break;
                        case Configs.ShopConfig.PurchaseType.METEORS_BOOSTER: boosterType = BoosterType.METEORS; break;
                        case Configs.ShopConfig.PurchaseType.FREEZE_BOOSTER: boosterType = BoosterType.FREEZE; break;
                        case Configs.ShopConfig.PurchaseType.STUN_BOOSTER: boosterType = BoosterType.STUN; break;
                        case Configs.ShopConfig.PurchaseType.CLEANSE_BOOSTER: boosterType = BoosterType.CLEANSE; break;
                        case Configs.ShopConfig.PurchaseType.ADDITIONAL_MOVES_STARTUP_BOOSTER: boosterType = BoosterType.STARTUP_ADDITIONAL_MOVES; break;
                        case Configs.ShopConfig.PurchaseType.ATTACK_AURA_STARTUP_BOOSTER: boosterType = BoosterType.STARTUP_ATTACK_AURA; break;
                        case Configs.ShopConfig.PurchaseType.KILL_ENEMIES_STARTUP_BOOSTER: boosterType = BoosterType.STARTUP_KILL_ENEMIES; break;
                        default: throw new NotImplementedException("reward not implemented");
                    }
                    AddBooster(boosterType, rewardCount);
                    break;
            }
        }
        /// <summary>
        /// Returns true without spending anything while the tutorial number is 10 or below or
        /// endless energy is active; returns false only when energy is already 0.
        /// </summary>
        public static bool ConsumeEnergie()
        {
            //no consume for tutorial
            if (TutorialMain.Instance.TutorialNumber <= 10 || IsEndlessEnergie)
            {
                return true;
            }
            if (Energie > 0)
            {
                // Spending from full energy starts the restore timer: the getter returns now when
                // full, so the next restore becomes now plus minutesForEnergieRestore.
                if (Energie == MaxEnergie)
                {
                    DateTime nextEnergieTime = NextEnergieRestoreTime;
                    if (nextEnergieTime < DateTime.Now)
                        nextEnergieTime = DateTime.Now;
                    nextEnergieTime = nextEnergieTime.AddMinutes(ConfigLoader.GetGameSettingsConfig().minutesForEnergieRestore);
                    NextEnergieRestoreTime = nextEnergieTime;
                }
                Energie--;
                return true;
            }
            return false;
        }

        public static void TryRestoreEnergie()
        {
            // The getter clamps the stored time to 24 hours ahead and returns now when energy is
            // full.
            DateTime nextEnergieTime = NextEnergieRestoreTime;
            if (DateTime.Now >= nextEnergieTime)
            {
                // One life is due at the restore time itself and one more per full interval after
                // it. Example: with 30-minute intervals and the time 70 minutes past, 70 / 30 + 1
                // gives 3 lives.
                int minutesElapsed = (int)(DateTime.Now - nextEnergieTime).TotalMinutes;
                GameSettingsConfig settings = ConfigLoader.GetGameSettingsConfig();
                int restoreHowMuch = (minutesElapsed / settings.minutesForEnergieRestore) + 1;
                if (restoreHowMuch > 0)
                {
                    int prevEnergie = Energie;
                    int currentEnergieValue = prevEnergie + restoreHowMuch;
                    // Capping uses the cached maxEnergie field, which reading Energie has already
                    // filled when no energy value was cached.
                    if (currentEnergieValue > maxEnergie)
                        currentEnergieValue = maxEnergie;
                    Energie = currentEnergieValue;
                    if (Energie != maxEnergie)
                    {
                        // One interval is added for each life restored, so the next restore time
                        // is the first one still ahead. When energy reaches the maximum, the old
                        // time is written back, and the getter then reports now.
                        nextEnergieTime = nextEnergieTime.AddMinutes(settings.minutesForEnergieRestore * restoreHowMuch);
                    }
                    NextEnergieRestoreTime = nextEnergieTime;
                }
            }
        }

        /// <summary>
        /// Refills energy to the maximum and clears the restore timer by setting it to now.
        /// </summary>
        public static void RestoreEnergie()
        {
            Energie = MaxEnergie;
            NextEnergieRestoreTime = DateTime.Now;
        }
        public static void AddEnergieFromFriend(int cnt)
        {
            // Gifts are ignored at full energy or during an endless period; the Energie read here
            // also loads energieValue before the field is changed below.
            if (Energie >= MaxEnergie || IsEndlessEnergie)
            {
                return;
            }
            // The sum is capped at the maximum; for example, 4 of 5 plus 3 gives 5, and the timer
            // is then reset to now.
            energieValue += cnt;
            if (energieValue > MaxEnergie)
            {
                energieValue = MaxEnergie;
            }
            Energie = energieValue;
            if (Energie == MaxEnergie)
            {
                NextEnergieRestoreTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Raises the maximum by cnt, three by default, refills energy to the new maximum and
        /// resets the timer to now.
        /// </summary>
        public static void AddMaxLifes(int cnt = 3)
        {
            MaxEnergie += cnt;
            if (Energie < MaxEnergie)
            {
                Energie = MaxEnergie;
            }
            NextEnergieRestoreTime = DateTime.Now;
        }

        public static int GetBoosterCount(BoosterType boosterType)
        {
            // The cache and prefs key is "booster" plus the enum name.
            string typeString = BOOSTER_NAME_BASE + boosterType.ToString();
            if (boosters == null)
            {
                boosters = new Dictionary<string, int>();
            }
            if (boosters.ContainsKey(typeString))
            {
                return boosters[typeString];
            }
            else
            {
                // A stored count that fails VerifyInt is replaced by the start count for that
                // booster from the start values and saved.
                int value = PlayerPrefsElite.GetInt(typeString);
                if (!PlayerPrefsElite.VerifyInt(typeString))
                {
                    value = Settings.GetStartValues().GetStartBoosterCount(boosterType);
                    PlayerPrefsElite.SetInt(typeString, value);
                }
                boosters.Add(typeString, value);
                return boosters[typeString];
            }
        }

        /// <summary>
        /// Reading through GetBoosterCount first makes sure the cache entry exists before the
        /// indexer assignment; a negative count is not checked.
        /// </summary>
        public static void AddBooster(BoosterType boosterType, int count)
        {
            string typeString = BOOSTER_NAME_BASE + boosterType.ToString();
            int value = GetBoosterCount(boosterType);
            value += count;
            boosters[typeString] = value;
            PlayerPrefsElite.SetInt(typeString, value);
            if (BoosterCountChanged != null)
            {
                BoosterCountChanged(boosterType);
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the count would go below zero; for example, 1
        /// minus 2 fails, while 2 minus 2 leaves 0 and raises the event.
        /// </summary>
        public static bool SubstractBooster(BoosterType boosterType, int count)
        {
            string typeString = BOOSTER_NAME_BASE + boosterType.ToString();
            int value = GetBoosterCount(boosterType);
            if (value - count < 0)
            {
                return false;
            }
            value -= count;
            boosters[typeString] = value;
            PlayerPrefsElite.SetInt(typeString, value);
            if (BoosterCountChanged != null)
            {
                BoosterCountChanged(boosterType);
            }
            return true;
        }

        public static void SetScores(int level, int scoresValue)
        {
            if (scores == null)
            {
                LoadScores();
            }

            // Only a higher score replaces the stored one; a level seen for the first time takes
            // any value.
            if (scores.ContainsKey(level))
            {
                int prevScores = scores[level];
                if (prevScores < scoresValue)
                {
                    scores[level] = scoresValue;
                }
            }
            else
            {
                scores.Add(level, scoresValue);
            }

            // The whole map is reserialised on each call as "|level:score" pairs, such as
            // "|1:500|2:300", which LoadScores parses back.
            StringBuilder builder = new StringBuilder();
            foreach (KeyValuePair<int, int> keyValue in scores)
            {
                builder.Append('|').Append(keyValue.Key).Append(':').Append(keyValue.Value);
            }

            PlayerPrefsElite.SetString(SCORES_NAME, builder.ToString());
        }

        public static int GetScores(int level)
        {
            if (scores == null)
            {
                LoadScores();
            }
            // A level with no recorded score reads as 0.
            if (!scores.ContainsKey(level))
            {
                return 0;
            }
            return scores[level];
        }

        public static int GetTriesNum(int levelNum)
        {
            if (numOfTries == null)
            {
                // On first use the tries map is parsed from a string with '|' between entries and
                // ',' between level and count.
                string allInfo = PlayerPrefsElite.GetString(NUM_OF_TRIES_PARAM);
                numOfTries = new Dictionary<int, int>();
                Extensions.ParseIntStringAndFill(numOfTries, allInfo, '|', ',');

            }
            int result = 0;
            // TryGetValue leaves result at 0 when the level has no entry.
            numOfTries.TryGetValue(levelNum, out result);
            return result;
        }

        /// <summary>
        /// The numOfTries map is created only by GetTriesNum, so that must run before this; the
        /// whole map is saved again on each call.
        /// </summary>
        public static void SetTriesNum(int levelNum, int triesNum)
        {
            if (numOfTries.ContainsKey(levelNum))
            {
                numOfTries[levelNum] = triesNum;
            }
            else
            {
                numOfTries.Add(levelNum, triesNum);
            }
            string intListString = Extensions.ToSingleString(numOfTries, '|', ',');
            PlayerPrefsElite.SetString(NUM_OF_TRIES_PARAM, intListString);
        }

        public static bool LoadNextLevel { get; set; }
        public static bool NewLevelOpened { get; set; }
        public static bool NotEnoughEnergie { get; set; }

        public static void ReturnEnergieForLevelWin()
        {
            //no consume for tutorial

            if (TutorialMain.Instance.TutorialNumber <= 10 || IsEndlessEnergie)
            {
                return;
            }

            Energie++;
        }

        public static bool PaywallActive
        {
            // An active paywall is detected only by the presence of the end-time key;
            // RemoveActivePaywall deletes it.
            get { return PlayerPrefs.HasKey(PAYWALL_END_TIME_PARAM_NAME); }
        }

        public static DateTime PaywallEndTime
        {
            get
            {
                if (paywallEndTime == null)
                {
                    // A missing key reads as the current time; the value is cached until
                    // RemoveActivePaywall clears it.
                    paywallEndTime = DateTime.Parse(PlayerPrefs.GetString(PAYWALL_END_TIME_PARAM_NAME, DateTime.Now.ToString()));
                }
                return paywallEndTime.Value;
            }
            set
            {
                paywallEndTime = value;
                PlayerPrefsElite.SetString(PAYWALL_END_TIME_PARAM_NAME, value.ToString());
            }
        }

        public static string[] PaywallHelpFriends
        {
            get { return PlayerPrefsElite.GetStringArray(PAYWALL_FRIENDS_PARAM_NAME); }
            set { PlayerPrefsElite.SetStringArray(PAYWALL_FRIENDS_PARAM_NAME, value); }
        }

        public static int OneMoveMatchingProbability
        {
            // Both matching probabilities default to 50 when never saved.
            get { return PlayerPrefs.GetInt("one_move_matching", 50); }
            set { PlayerPrefs.SetInt("one_move_matching", value); }
        }
        public static int GuaranteedMatchingProbability
        {
            get { return PlayerPrefs.GetInt("guaranteed_matching", 50); }
            set { PlayerPrefs.SetInt("guaranteed_matching", value); }
        }
        public static bool DefaultRandomMatching
        {
            get { return PlayerPrefsElite.GetBoolean("default_random"); }
            set { PlayerPrefsElite.SetBoolean("default_random", value); }
        }
        public static bool OverrideGlobalDifficultySettings
        {
            get { return PlayerPrefsElite.GetBoolean("override_difficulty"); }
            set { PlayerPrefsElite.SetBoolean("override_difficulty", value); }
        }
        public static bool DebugUI
        {
            get
            {
                return false;
            }
            set { PlayerPrefsElite.SetBoolean("debug_ui", value); }
        }
        public static int GlobalDifficulty
        {
            // Not cached, so each read goes to PlayerPrefsElite.
            get { return PlayerPrefsElite.GetInt("global_difficulty"); }
            set { PlayerPrefsElite.SetInt("global_difficulty", value); }
        }

        //tutorial
        public static int GlobalTutorialStep
        {
            get
            {
                // Defaults to step 1 on first load, and that loaded value also becomes the
                // rollback snapshot.
                if (globalTutorialStepNum == NOT_INITIALIZED)
                {
                    globalTutorialStepNum = PlayerPrefs.GetInt("global_tutorial_num", 1);
                    temporaryGlobalTutorialStep = globalTutorialStepNum;
                }

                return globalTutorialStepNum;
            }
            // Changes only the in-memory step; it is written to prefs when a tutorial is marked
            // passed or TutorialStage is set.
            set
            {
                globalTutorialStepNum = value;
                Debug.Log("set tutorial step " + globalTutorialStepNum);
            }
        }

        /// <summary>
        /// Takes the current step, loading it if needed, as the point that ResetGlobalTutorialStep
        /// returns to.
        /// </summary>
        public static void SaveTemporaryTutorialStep()
        {
            temporaryGlobalTutorialStep = GlobalTutorialStep;
        }

        public static void ResetGlobalTutorialStep()
        {
            // Does nothing if the step was never loaded, since then there is no in-memory change
            // to undo.
            if (globalTutorialStepNum != NOT_INITIALIZED)
            {
                globalTutorialStepNum = temporaryGlobalTutorialStep;
            }
        }

        public static bool ShowHelp
        {
            get { return PlayerPrefsElite.GetBoolean("show_health"); }
            set { PlayerPrefsElite.SetBoolean("show_health", value); }
        }

        public static bool AllowPushes
        {
            get
            {
                // Defaults to allowed when never saved; cached after the first read.
                if (allowPushes == null)
                {
                    allowPushes = PlayerPrefsElite.GetBoolean("allow_pushes", true);
                }
                return allowPushes.Value;
            }
            set
            {
                // Setting the same value again returns early, so notifications are rescheduled
                // only on a real change.
                if (value == allowPushes)
                    return;
                allowPushes = value;
                PlayerPrefsElite.SetBoolean("allow_pushes", allowPushes.Value);
                Debug.Log("update notifications on allow pushes");
                NotificationsManager.UpdateNotifications();
            }
        }
        private static bool? allowPushes;

        #endregion

        /// <summary>
        /// Clears the cached end time so a later paywall reads its own value, then deletes both the
        /// end time and the helper friends list.
        /// </summary>
        public static void RemoveActivePaywall()
        {
            if (!PaywallActive)
            {
                return;
            }
            paywallEndTime = null;
            PlayerPrefs.DeleteKey(PAYWALL_END_TIME_PARAM_NAME);
            PlayerPrefs.DeleteKey(PAYWALL_FRIENDS_PARAM_NAME);
        }

        private static void LoadScores()
        {
            scores = new Dictionary<int, int>();
            // A stored string that fails VerifyString is replaced by an empty one, leaving no
            // scores.
            if (!PlayerPrefsElite.VerifyString(SCORES_NAME))
            {
                PlayerPrefsElite.SetString(SCORES_NAME, string.Empty);
            }
            else
            {
                string scoresValue = PlayerPrefsElite.GetString(SCORES_NAME);
                if (scoresValue.Length > 0)
                {
                    // Splitting on '|' gives an empty first piece from the leading separator,
                    // which the length check skips.
                    string[] pairs = scoresValue.Split('|');
                    for (int i = 0; i < pairs.Length; i++)
                    {
                        if (pairs[i].Length == 0)
                        {
                            continue;
                        }
                        string[] keyValue = pairs[i].Split(':');
                        // Pieces with extra ':' parts are logged but still use their first two
                        // parts; pieces that do not parse or do not split into two parts are
                        // logged and skipped.
                        if (keyValue.Length >= 2)
                        {
                            if (keyValue.Length > 2)
                            {
                                Debug.LogWarning("more than 2 items in string " + pairs[i]);
                            }
                            int key;
                            int value;
                            bool successKey = int.TryParse(keyValue[0], out key);
                            bool successValue = int.TryParse(keyValue[1], out value);
                            if (successValue && successKey)
                            {
                                // Duplicate level numbers in the stored string would make Add
                                // throw; SetScores writes each level only once.
                                scores.Add(key, value);
                            }
                            else
                            {
                                Debug.LogError("cannot parse strings " + keyValue[0] + " " + keyValue[1]);
                            }
                        }
                        else
                        {
                            Debug.LogError("cannot split string " + pairs[i]);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clamps a stored time lying more than hoursMaxInterval ahead of now to now plus that
        /// interval and saves it. Example: a time 30 hours ahead with a 24-hour limit becomes now
        /// plus 24 hours.
        /// </summary>
        private static DateTime CheckTimer(DateTime currentTimerValue, string prefsParamName, int hoursMaxInterval)
        {
            DateTime currentTime = DateTime.Now;
            double hours = (currentTimerValue - currentTime).TotalHours;
            if (hours > hoursMaxInterval)
            {
                currentTimerValue = currentTime.AddHours(hoursMaxInterval);
                PlayerPrefs.SetString(prefsParamName, currentTimerValue.ToString());
                PlayerPrefs.Save();
            }
            return currentTimerValue;
        }
    }
}
