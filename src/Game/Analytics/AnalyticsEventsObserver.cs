/*
 * Turns analytics notifications from the game into named events, each with a flat parameter map
 * keyed by strings, and passes them to Exponea.TrackEvent after logging each payload to the Unity
 * console. OnNotify picks a preparer by event kind. Each preparer reads typed values from the
 * caller's enum-keyed dictionary through TryGetValue, adds stored progress from ParamsStorage and
 * Configs.PlayerParams, and returns the dictionary it was given. Two pieces of state link calls:
 * the level-start payload is kept and copied into the next level-end payload, and the source of
 * the last played video ad is reused when that ad finishes. Apart from events, a profile-wide
 * parameter set is rebuilt whenever Exponea raises its update event, and ad requests from
 * PluginManager become ad events through the same OnNotify path.
 */
using PM;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using System.Text;
using Game.Base;
using Configs = Game.Base.Configs;
using Boosters = Game.Base.Boosters;
using Game.ExternalServices.Facebook;

namespace Game.Analytics
{

    /// <summary>
    /// Building an instance wires it into two static events, so its handlers can be called from
    /// outside at any time afterwards, not only through OnNotify.
    /// </summary>
    public class AnalyticsEventsObserver : IAnalyticsObserver, IGameObserver
    {
        /// <summary>
        /// Cached singleton that supplies persisted counters, session values and values that last
        /// for one level, read by nearly every preparer below.
        /// </summary>
        private ParamsStorage paramsStorage;
        /// <summary>
        /// Payload of the most recent LEVEL_START. It is null until a level starts and is not
        /// cleared after LEVEL_END, so a second level end without a new start repeats the same
        /// start values.
        /// </summary>
        private Dictionary<string, object> lastLevelStartParams;
        /// <summary>
        /// Set when an ad event has the action "played" and read back when the action is
        /// "finished". It stays null until the first played event.
        /// </summary>
        private string lastPlayedAdSource;

        internal AnalyticsEventsObserver()
        {
            // Assigned before the subscriptions below so that a handler raised soon afterwards
            // already finds the storage set.
            paramsStorage = ParamsStorage.Instance;
            PluginManager.VideoRequestedEvent += VideoRequestedEvent;
            Exponea.UpdateExponeaParametersEvent += UpdateExponeaParameters;
        }

        /// <summary>
        /// Single entry point for game-side notifications. eventParams may be left null only for
        /// events whose preparer never reads it (SHOP_OPENED and ADDITIONAL_WAVE_FIRST_PURCHASE);
        /// for the others the lookup fails and the catch below drops the event.
        /// </summary>
        public void OnNotify(AnalyticsEvent eventName, Dictionary<AnalyticsEventParam, object> eventParams = null)
        {
            // Any exception from a preparer or from the send, such as Dictionary.Add meeting a
            // repeated key or a missing object, is logged below and the event is dropped rather
            // than passed back into game code.
            try
            {
                Dictionary<string, object> extractedParams = new Dictionary<string, object>();
                // Stays empty for event kinds that have no case, and the length check after the
                // switch uses that to skip sending them.
                string sendEventName = string.Empty;

                switch (eventName)
                {
                    case AnalyticsEvent.LEVEL_START:
                        extractedParams = PrepareLevelStartParams(eventParams, extractedParams);
                        // The same dictionary object that is sent is also remembered. Level end
                        // copies its entries into a fresh map, so keys from the end preparer are
                        // never added to this stored start payload.
                        lastLevelStartParams = extractedParams;
                        sendEventName = "level_start";
                        break;
                    case AnalyticsEvent.LEVEL_END:
                        // Start values go in first and end values are added after them. Because
                        // Dictionary.Add throws on a repeated key, no key made by
                        // PrepareLevelEndParams may match one made by PrepareLevelStartParams, or
                        // every level end would be lost in the catch.
                        if (lastLevelStartParams != null)
                        {
                            foreach (var param in lastLevelStartParams)
                            {
                                extractedParams.Add(param.Key, param.Value);
                            }
                        }
                        extractedParams = PrepareLevelEndParams(eventParams, extractedParams);
                        sendEventName = "level_end";
                        break;
                    case AnalyticsEvent.SHOP_OPENED:
                        sendEventName = "shop_opened";
                        break;
                    case AnalyticsEvent.SHOP_ITEM_CLICKED:
                        extractedParams = PrepareShopItemClickedParams(eventParams, extractedParams);
                        sendEventName = "shop_item_clicked";
                        break;
                    case AnalyticsEvent.REWARD_RECEIVED:
                        extractedParams = PrepareRewardReceivedParams(eventParams, extractedParams);
                        sendEventName = "reward";
                        break;
                    case AnalyticsEvent.VIRTUAL_PAYMENT:
                        extractedParams = PrepareVirtualPaymentParams(eventParams, extractedParams);
                        sendEventName = "virtual_payment";
                        break;
                    case AnalyticsEvent.PAYMENT_WITH_REAL_CURRENCY:
                        extractedParams = PreparePaymentWithRealCurrencyParams(eventParams, extractedParams);
                        sendEventName = "payment";
                        break;
                    case AnalyticsEvent.VIDEO_AD_WATCHED:
                        extractedParams = PrepareVideoAdWatchedParams(eventParams, extractedParams);
                        sendEventName = "ad_view";
                        break;
                    case AnalyticsEvent.GAME_OPENED_THROUGH_NOTIFICATION:
                        extractedParams = PrepareGameOpenedThroughNotificationParams(eventParams, extractedParams);
                        sendEventName = "notification_open";
                        break;
                    case AnalyticsEvent.FACEBOOK_CONNECTED:
                        extractedParams = PrepareFacebookConnectedParams(eventParams, extractedParams);
                        sendEventName = "facebook_connect";
                        break;
                    case AnalyticsEvent.TUTORIAL_STEP:
                        extractedParams = PrepareTutorialStepParams(eventParams, extractedParams);
                        sendEventName = "tutorial_step";
                        break;
                    case AnalyticsEvent.SOCIAL:
                        extractedParams = PrepareSocialEventParams(eventParams, extractedParams);
                        sendEventName = "social";
                        break;
                    case AnalyticsEvent.DAILY_REWARD:
                        extractedParams = PrepareDailyRewardEventParams(eventParams, extractedParams);
                        sendEventName = "daily_reward";
                        break;
                    case AnalyticsEvent.CHEST_REWARD:
                        extractedParams = PrepareChestRewardEventParams(eventParams, extractedParams);
                        sendEventName = "chest_reward";
                        break;
                    case AnalyticsEvent.ADDITIONAL_WAVE_FIRST_PURCHASE:
                        extractedParams = PrepareAdditionalWaveFirstPurchaseParams(eventParams, extractedParams);
                        sendEventName = "additional_wave_first_purchase";
                        break;
                }

                // Only event kinds matched by a case reach the tracker. Their parameter map may
                // still be empty, as for SHOP_OPENED.
                if (sendEventName.Length != 0)
                {
                    SendEventToAnalytics(sendEventName, extractedParams);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error on analytics");
                Debug.LogError(ex);
            }
        }

        /// <summary>
        /// The caller's chest index is counted from zero and is sent counted from one: index 0
        /// gives chest_num 1. The level number here comes from AvailableLevelNum, while level,
        /// wave, payment and ad events use LastLoadedLevelNum.
        /// </summary>
        private Dictionary<string, object> PrepareChestRewardEventParams(Dictionary<AnalyticsEventParam, object> passedInParams, Dictionary<string, object> sendEventParams)
        {
            sendEventParams.Add("chest_num", TryGetValue<int>(AnalyticsEventParam.CHEST_REWARD_NUM, passedInParams) + 1);
            sendEventParams.Add("level_number", Configs.PlayerParams.AvailableLevelNum);
            return sendEventParams;
        }

        /// <summary>
        /// Sends the reward number counted from one and also keeps a persisted maximum. For
        /// example, with a passed index of 4 and a stored maximum of 3, rewardNum is 5, the stored
        /// value becomes 5, and both fields report 5. With index 1 and a stored maximum of 6, it
        /// sends 2 and 6 and writes nothing.
        /// </summary>
        private Dictionary<string, object> PrepareDailyRewardEventParams(Dictionary<AnalyticsEventParam, object> passedInParams, Dictionary<string, object> sendEventParams)
        {
            int rewardNum = TryGetValue<int>(AnalyticsEventParam.DAILY_REWARD_NUM, passedInParams) + 1;
            int maxRewardNum = paramsStorage.GetIntParamValue(ParamsStorage.StoredParamType.MAX_DAILY_REWARD_NUM);
            if (rewardNum > maxRewardNum)
            {
                maxRewardNum = rewardNum;
                paramsStorage.WriteParam(ParamsStorage.StoredParamType.MAX_DAILY_REWARD_NUM, maxRewardNum);
            }

            sendEventParams.Add("reward_num", rewardNum);
            sendEventParams.Add("max_number", maxRewardNum);
            return sendEventParams;
        }

        /// <summary>
        /// The passed parameters are not read; only the number of the level last loaded goes out.
        /// </summary>
        private Dictionary<string, object> PrepareAdditionalWaveFirstPurchaseParams(Dictionary<AnalyticsEventParam, object> eventParams, Dictionary<string, object> sendEventParams)
        {
            sendEventParams.Add("level_number", Configs.PlayerParams.LastLoadedLevelNum);
            return sendEventParams;
        }

        /// <summary>
        /// Builds the level-start payload from the caller's description of the level and from
        /// stored history and inventory. OnNotify also keeps the result so the matching level end
        /// can carry the same fields.
        /// </summary>
        private Dictionary<string, object> PrepareLevelStartParams(Dictionary<AnalyticsEventParam, object> passedInParams, Dictionary<string, object> sendEventParams)
        {
            int totalAttepts = 1;
            // Per-level attempt counts are stored as one string and read as an int-to-int map
            // using the '|' and ':' separators. If the loaded level has no entry, totalAttepts
            // stays at 1.
            Dictionary<int, int> attempts = Helpers.ParseStringAsDictionary<int, int>(paramsStorage.GetStringParamValue(ParamsStorage.StoredParamType.LEVELS_ATTEMPTS), '|', ':', int.Parse, int.Parse);
            if (attempts.ContainsKey(Configs.PlayerParams.LastLoadedLevelNum))
            {
                totalAttepts = attempts[Configs.PlayerParams.LastLoadedLevelNum];
            }

            // Difficulty is mapped onto a reversed scale: NORMAL gives 2 and HARD gives 1. Any
            // other value, including the default that TryGetValue returns when the parameter is
            // missing, keeps 3.
            int aiLevel = 3;
            DifficultyManager.Difficulty diff = TryGetValue<DifficultyManager.Difficulty>(AnalyticsEventParam.DIFFICULTY_LEVEL, passedInParams);
            if (diff == DifficultyManager.Difficulty.NORMAL)
            {
                aiLevel = 2;
            }
            else if (diff == DifficultyManager.Difficulty.HARD)
            {
                aiLevel = 1;
            }

            sendEventParams.Add("level_type", TryGetValue<string>(AnalyticsEventParam.LEVEL_TYPE, passedInParams));
            sendEventParams.Add("boss_level", TryGetValue<bool>(AnalyticsEventParam.BOSS_LEVEL, passedInParams));
            sendEventParams.Add("level_number", TryGetValue<int>(AnalyticsEventParam.LEVEL_NUM, passedInParams));
            sendEventParams.Add("level_waves", TryGetValue<int>(AnalyticsEventParam.LEVEL_WAVES_NUM, passedInParams));
            sendEventParams.Add("ai_level", aiLevel);
            sendEventParams.Add("global_losing_streak", paramsStorage.GetIntParamValue(ParamsStorage.StoredParamType.BIGGEST_LOSING_STREAK));
            // The current losing streak counts only when it was recorded on the level being
            // loaded. With a stored streak level of 7 and a streak of 4, loading level 7 sends 4
            // and loading level 8 sends 0.
            sendEventParams.Add("level_losing_streak", Configs.PlayerParams.LastLoadedLevelNum == paramsStorage.GetIntParamValue(ParamsStorage.StoredParamType.LOSE_STREAK_LEVEL_NUM) ? paramsStorage.GetIntParamValue(ParamsStorage.StoredParamType.CURRENT_LOSING_STREAK) : 0);
            // Read from the session parameters, so this count comes from memory kept for the
            // session rather than from persisted data.
            sendEventParams.Add("consecutive_attempts", paramsStorage.GetSessionParam<int>(ParamsStorage.SessionParams.CONSECUTIVE_ATTEMPTS_NUM));
            sendEventParams.Add("total_attempts", totalAttepts);
            sendEventParams.Add("most_stars_acquired", Configs.PlayerParams.GetStarsForLevel(Configs.PlayerParams.LastLoadedLevelNum));
            sendEventParams.Add("starting_moves", TryGetValue<int>(AnalyticsEventParam.START_MOVES_NUM, passedInParams));
            sendEventParams.Add("bonus_moves", TryGetValue<int>(AnalyticsEventParam.BONUS_MOVES_NUM, passedInParams));
            sendEventParams.Add("enemy_ORCS_UNITS_amount", TryGetValue<int>(AnalyticsEventParam.ORCS_UNITS_NUM, passedInParams));
            sendEventParams.Add("enemy_OGRES_UNITS_amount", TryGetValue<int>(AnalyticsEventParam.OGRES_UNITS_NUM, passedInParams));
            sendEventParams.Add("enemy_COLOR_OGRES_UNITS_amount", TryGetValue<int>(AnalyticsEventParam.COLOR_OGRES_UNITS_NUM, passedInParams));
            sendEventParams.Add("enemy_SKELETON_UNITS_amount", TryGetValue<int>(AnalyticsEventParam.SKELETON_UNITS_NUM, passedInParams));
            sendEventParams.Add("enemy_NECROMACER_UNITS_amount", TryGetValue<int>(AnalyticsEventParam.NECROMACER_UNITS_NUM, passedInParams));
            sendEventParams.Add("enemy_WIZARD_UNITS_amount", TryGetValue<int>(AnalyticsEventParam.WIZARD_UNITS_NUM, passedInParams));
            sendEventParams.Add("enemy_WALL_UNITS_amount", TryGetValue<int>(AnalyticsEventParam.WALL_UNITS_NUM, passedInParams));
            sendEventParams.Add("enemy_COLOR_WALL_UNITS_amount", TryGetValue<int>(AnalyticsEventParam.COLOR_WALL_UNITS_NUM, passedInParams));
            sendEventParams.Add("enemy_MAGIC_WALL_UNITS_amount", TryGetValue<int>(AnalyticsEventParam.MAGIC_WALL_UNITS_NUM, passedInParams));
            sendEventParams.Add("enemy_BOSS_SKELETON_UNITS_amount", TryGetValue<int>(AnalyticsEventParam.BOSS_SKELETON_UNITS_NUM, passedInParams));
            sendEventParams.Add("enemy_BOSS_OGRE_UNITS_amount", TryGetValue<int>(AnalyticsEventParam.BOSS_OGRE_UNITS_NUM, passedInParams));
            sendEventParams.Add("enemy_BOSS_ORC_UNITS_amount", TryGetValue<int>(AnalyticsEventParam.BOSS_ORC_UNITS_NUM, passedInParams));
            // Booster and spell amounts are the player's current inventory from PlayerParams at
            // the moment of the event, not values supplied by the caller.
            sendEventParams.Add("booster_amount_type1", Configs.PlayerParams.GetBoosterCount(Boosters.BoosterType.TRAINING));
            sendEventParams.Add("booster_amount_type2", Configs.PlayerParams.GetBoosterCount(Boosters.BoosterType.CLEANSE));
            sendEventParams.Add("booster_amount_type3", Configs.PlayerParams.GetBoosterCount(Boosters.BoosterType.UNION));
            sendEventParams.Add("booster_amount_type4", Configs.PlayerParams.GetBoosterCount(Boosters.BoosterType.COLORING));
            sendEventParams.Add("spell_amount_type1", Configs.PlayerParams.GetBoosterCount(Boosters.BoosterType.LIGHTING));
            sendEventParams.Add("spell_amount_type2", Configs.PlayerParams.GetBoosterCount(Boosters.BoosterType.STUN));
            sendEventParams.Add("spell_amount_type3", Configs.PlayerParams.GetBoosterCount(Boosters.BoosterType.FREEZE));
            sendEventParams.Add("spell_amount_type4", Configs.PlayerParams.GetBoosterCount(Boosters.BoosterType.METEORS));
            sendEventParams.Add("starting_booster_type2", Configs.PlayerParams.GetBoosterCount(Boosters.BoosterType.STARTUP_ATTACK_AURA));
            sendEventParams.Add("starting_booster_type3", Configs.PlayerParams.GetBoosterCount(Boosters.BoosterType.STARTUP_KILL_ENEMIES));
            // Board obstacle counts, enemy health per row and star thresholds all come from the
            // caller. A missing one is sent as 0 after TryGetValue logs an error.
            sendEventParams.Add("dark_places", TryGetValue<int>(AnalyticsEventParam.DARK_PLACES_NUM, passedInParams));
            sendEventParams.Add("petrified_places", TryGetValue<int>(AnalyticsEventParam.PETRIFIED_PLACES, passedInParams));
            sendEventParams.Add("double_petrified_places", TryGetValue<int>(AnalyticsEventParam.DOUBLE_PETRIFIED_PLACES, passedInParams));
            sendEventParams.Add("rocks", TryGetValue<int>(AnalyticsEventParam.ROCKS, passedInParams));
            sendEventParams.Add("cloud_places", TryGetValue<int>(AnalyticsEventParam.CLOUD_PLACES, passedInParams));
            sendEventParams.Add("enemy_hp_row1", TryGetValue<int>(AnalyticsEventParam.ENEMY_HEALTH_ROW1, passedInParams));
            sendEventParams.Add("enemy_hp_row2", TryGetValue<int>(AnalyticsEventParam.ENEMY_HEALTH_ROW2, passedInParams));
            sendEventParams.Add("enemy_hp_row3", TryGetValue<int>(AnalyticsEventParam.ENEMY_HEALTH_ROW3, passedInParams));
            sendEventParams.Add("enemy_hp_total", TryGetValue<int>(AnalyticsEventParam.ENEMY_HEALTH_TOTAL, passedInParams));
            sendEventParams.Add("points_for_bronze", TryGetValue<int>(AnalyticsEventParam.POINTS_FOR_BRONZE, passedInParams));
            sendEventParams.Add("points_for_silver", TryGetValue<int>(AnalyticsEventParam.POINTS_FOR_SILVER, passedInParams));
            sendEventParams.Add("points_for_gold", TryGetValue<int>(AnalyticsEventParam.POINTS_FOR_GOLD, passedInParams));

            // The three location keys are added only when the update manager holds version data.
            // Otherwise they are left out of the payload rather than sent as zero.
            if (UpdateManager.Instance.CurrentVersions != null)
            {
                sendEventParams.Add("location1", UpdateManager.Instance.CurrentVersions.locationForest);
                sendEventParams.Add("location2", UpdateManager.Instance.CurrentVersions.locationVillage);
                sendEventParams.Add("location3", UpdateManager.Instance.CurrentVersions.locationHills);
            }
            return sendEventParams;
        }

        /// <summary>
        /// Level-end payload that combines results passed by the caller with counters ParamsStorage
        /// gathered during the level. It has to run while those values still hold this level's
        /// numbers, before anything resets them for the next level.
        /// </summary>
        private Dictionary<string, object> PrepareLevelEndParams(Dictionary<AnalyticsEventParam, object> passedInParams, Dictionary<string, object> sendEventParams)
        {
            // Time.time counts seconds since the app started. Subtracting the stored start time
            // gives the seconds spent in the level as a float: a start at 100.5 and an end at
            // 160.0 give 59.5.
            sendEventParams.Add("level_duration", Time.time - paramsStorage.GetLevelParam<float>(ParamsStorage.LevelOnlyParams.LEVEL_START_TIME));
            // The float is truncated by the int cast: 42.9 seconds is sent as 42. result_percent
            // is cut down the same way.
            sendEventParams.Add("level_time_main_screen", (int)TryGetValue<float>(AnalyticsEventParam.TIME_ON_PLAYER_FIELD, passedInParams));
            sendEventParams.Add("level_time_enemy_screen", (int)TryGetValue<float>(AnalyticsEventParam.TIME_ON_ENEMY_FIELD, passedInParams));
            sendEventParams.Add("result", TryGetValue<string>(AnalyticsEventParam.LEVEL_RESULT, passedInParams));
            sendEventParams.Add("result_points", TryGetValue<int>(AnalyticsEventParam.LEVEL_SCORES, passedInParams));
            sendEventParams.Add("result_stars", TryGetValue<int>(AnalyticsEventParam.LEVEL_STARS, passedInParams));
            sendEventParams.Add("result_percent", (int)TryGetValue<float>(AnalyticsEventParam.ENEMIES_PERCENT_KILLED, passedInParams));
            sendEventParams.Add("moves_used", TryGetValue<int>(AnalyticsEventParam.MOVES_USED, passedInParams));
            sendEventParams.Add("combos_total", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.LEVEL_COMBOS_TOTAL));
            sendEventParams.Add("combo_highest_hp", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.HIGHEST_HP));
            sendEventParams.Add("booster_used_type1", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.UPGRADE_BOOSTER_NUM_USED));
            sendEventParams.Add("booster_used_type2", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.CLEANSE_BOOSTER_NUM_USED));
            sendEventParams.Add("booster_used_type3", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.MAGNET_BOOSTER_NUM_USED));
            sendEventParams.Add("booster_used_type4", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.COLORING_BOOSTER_NUM_USED));
            sendEventParams.Add("spell_used_type1", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.LIGHTING_BOOSTER_NUM_USED));
            sendEventParams.Add("spell_used_type2", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.STUN_BOOSTER_NUM_USED));
            sendEventParams.Add("spell_used_type3", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.FREEZE_BOOSTER_NUM_USED));
            sendEventParams.Add("spell_used_type4", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.METEORS_BOOSTER_USED));
            // The flags for starting boosters used are stored as bools and sent as 1 or 0.
            sendEventParams.Add("starting_booster_used_type1", paramsStorage.GetLevelParam<bool>(ParamsStorage.LevelOnlyParams.ADDITIONAL_MOVES_STARTUP_BOOSTER_USED) ? 1 : 0);
            sendEventParams.Add("starting_booster_used_type2", paramsStorage.GetLevelParam<bool>(ParamsStorage.LevelOnlyParams.ATTACK_AURA_STARTUP_BOOSTER_USED) ? 1 : 0);
            sendEventParams.Add("starting_booster_used_type3", paramsStorage.GetLevelParam<bool>(ParamsStorage.LevelOnlyParams.CATAPULTS_STARTUP_BOOSTER_USED) ? 1 : 0);
            sendEventParams.Add("hints_shown", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.HINTS_SHOWN));
            sendEventParams.Add("rewinds_used", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.REWINDS_USED));
            // Does not count the first rewind and never goes below zero: 3 rewinds give 2, and 1
            // or 0 rewinds give 0.
            sendEventParams.Add("rewind_3_moves", Mathf.Max(paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.REWINDS_USED) - 1, 0));
            sendEventParams.Add("no_fusion_moves", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.NO_MATCHING_MOVES));
            sendEventParams.Add("player_hp_row1", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.HP_ROW1));
            sendEventParams.Add("player_hp_row2", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.HP_ROW2));
            sendEventParams.Add("player_hp_row3", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.HP_ROW3));
            // The total is summed here from the three stored rows rather than passed in: rows of
            // 10, 15 and 5 give 30.
            sendEventParams.Add("player_hp_total", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.HP_ROW1) + paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.HP_ROW2) + paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.HP_ROW3));
            sendEventParams.Add("health_option", Configs.PlayerParams.ShowHelp);
            sendEventParams.Add("waves_used", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.WAVES_USED));
            sendEventParams.Add("moves_left", paramsStorage.GetLevelParam<int>(ParamsStorage.LevelOnlyParams.MOVES_LEFT));
            return sendEventParams;
        }

        /// <summary>
        /// Profile-wide parameter set, built only for UpdateExponeaParameters and never attached to
        /// individual events.
        /// </summary>
        private Dictionary<string, object> PrepareRequiredParams()
        {
            int winsTotal = paramsStorage.GetIntParamValue(ParamsStorage.StoredParamType.WINS_TOTAL);
            int losesTotal = paramsStorage.GetIntParamValue(ParamsStorage.StoredParamType.LOSES_TOTAL);
            int matchesTotal = winsTotal + losesTotal;

            // Win timestamps are stored as one '|'-separated string. Pieces that DateTime.TryParse
            // rejects are skipped, including the single empty piece that splitting an empty string
            // produces, so an empty store gives counts of zero.
            string winsDates = paramsStorage.GetStringParamValue(ParamsStorage.StoredParamType.LEVELS_WON_72HRS);
            string[] arres = winsDates.Split('|');
            List<DateTime> winDates = new List<DateTime>(arres.Length);
            for (int i = 0; i < arres.Length; i++)
            {
                DateTime item;
                if (DateTime.TryParse(arres[i], out item))
                {
                    winDates.Add(item);
                }
            }
            // Both windows are measured back from local DateTime.Now and include their limits. A
            // win 10 hours ago counts in both totals, one 50 hours ago counts only in the 72-hour
            // total, and older entries count in neither.
            int totalLevelsWon24hrs = winDates.Where(item => (DateTime.Now - item).TotalHours <= 24).Count();
            int totalLevelsWon72hrs = winDates.Where(item => (DateTime.Now - item).TotalHours <= 72).Count();

            // Played levels are read with the same split-and-parse rule as wins above, and the 24
            // and 72 hour windows work the same way.
            string levelsPlayed = paramsStorage.GetStringParamValue(ParamsStorage.StoredParamType.LEVELS_PLAYED_72HRS);
            arres = levelsPlayed.Split('|');
            List<DateTime> levelPlayedDates = new List<DateTime>(arres.Length);
            for (int i = 0; i < arres.Length; i++)
            {
                DateTime item;
                if (DateTime.TryParse(arres[i], out item))
                {
                    levelPlayedDates.Add(item);
                }
            }
            int levelsPlayed24hrs = levelPlayedDates.Where(item => (DateTime.Now - item).TotalHours <= 24).Count();
            int levelsPlayed72hrs = levelPlayedDates.Where(item => (DateTime.Now - item).TotalHours <= 72).Count();

            int winStreak = paramsStorage.GetIntParamValue(ParamsStorage.StoredParamType.WIN_STREAK);
            int bestWinStreak = paramsStorage.GetIntParamValue(ParamsStorage.StoredParamType.BEST_WIN_STREAK);
            float totalUsdSpent = paramsStorage.GetFloatParamValue(ParamsStorage.StoredParamType.TOTAL_USD_SPENT);
            int totalPayments = paramsStorage.GetIntParamValue(ParamsStorage.StoredParamType.TOTAL_PAYMENTS);
            int videoAdsWatched = paramsStorage.GetIntParamValue(ParamsStorage.StoredParamType.VIDEO_ADS_WATCHED);
            bool isPayer = paramsStorage.GetBoolParamValue(ParamsStorage.StoredParamType.USER_PAYER);
            int coinsFromIaps = paramsStorage.GetIntParamValue(ParamsStorage.StoredParamType.COINS_FROM_IAPS);
            int coinsFromGame = paramsStorage.GetIntParamValue(ParamsStorage.StoredParamType.COINS_FROM_GAME);

            // game_configs falls back to 0 when there is no version data. player_hp_start is
            // Energie plus one, held between 0 and MaxEnergie: Energie 3 with a maximum of 5 gives
            // 4, and Energie 5 also gives 5.
            return new Dictionary<string, object>()
            {
                {"game_configs", UpdateManager.Instance.CurrentVersions == null ? 0 : UpdateManager.Instance.CurrentVersions.gameConfigs},
                {"coins_balance", Configs.PlayerParams.Coins},
                {"player_hp_start", Mathf.Clamp(Configs.PlayerParams.Energie + 1, 0, Configs.PlayerParams.MaxEnergie)},
                {"max_level", Configs.PlayerParams.AvailableLevelNum},
                {"wins_total", winsTotal},
                {"losses_total", losesTotal},
                {"matches_total", matchesTotal},
                {"total_levels_played_24hours", levelsPlayed24hrs},
                {"total_levels_won_24hours", totalLevelsWon24hrs},
                {"total_levels_played_72hours", levelsPlayed72hrs},
                {"total_levels_won_72hours", totalLevelsWon72hrs},
                {"win_streak", winStreak},
                {"best_win_streak", bestWinStreak},
                {"total_revenue", totalUsdSpent},
                {"total_payments", totalPayments},
                {"total_ads", videoAdsWatched},
                {"payer_status", isPayer ? 1 : 0},
                {"coins_from_IAPs", coinsFromIaps},
                {"coins_from_gameplay", coinsFromGame},
            };
        }

        /// <summary>
        /// Reward payload built entirely from the caller's values. The ToString call needs a
        /// non-null reward type, or the exception ends up in OnNotify's catch.
        /// </summary>
        private Dictionary<string, object> PrepareRewardReceivedParams(Dictionary<AnalyticsEventParam, object> passedInParams, Dictionary<string, object> sendEventParams)
        {
            sendEventParams.Add("type", TryGetValue<string>(AnalyticsEventParam.REWARD_TYPE, passedInParams).ToString());
            sendEventParams.Add("amount", TryGetValue<int>(AnalyticsEventParam.REWARD_AMOUNT, passedInParams));
            sendEventParams.Add("source_type", TryGetValue<string>(AnalyticsEventParam.REWARD_SOURCE, passedInParams));
            sendEventParams.Add("source_id", TryGetValue<string>(AnalyticsEventParam.REWARD_SOURCE_ID, passedInParams));
            sendEventParams.Add("name", TryGetValue<string>(AnalyticsEventParam.REWARD_NAME, passedInParams));
            sendEventParams.Add("rarity", null);    // Empty param
            return sendEventParams;
        }

        /// <summary>
        /// Price and id are sent as strings. The float's ToString with no arguments formats it with
        /// the current culture, so the decimal separator follows the device's settings.
        /// </summary>
        private Dictionary<string, object> PrepareShopItemClickedParams(Dictionary<AnalyticsEventParam, object> passedInParams, Dictionary<string, object> sendEventParams)
        {
            sendEventParams.Add("currency", TryGetValue<string>(AnalyticsEventParam.CURRENCY_TYPE, passedInParams));
            sendEventParams.Add("price", TryGetValue<float>(AnalyticsEventParam.SHOP_ITEM_PRICE, passedInParams).ToString());
            sendEventParams.Add("id", TryGetValue<string>(AnalyticsEventParam.SHOP_ITEM_ID, passedInParams).ToString());
            sendEventParams.Add("rarity", null);    // Empty param
            return sendEventParams;
        }

        /// <summary>
        /// Purchases made with the in-game currency are always labelled "coins". level_number is 0
        /// unless ScenesNavigator.GameplayScene is set.
        /// </summary>
        private Dictionary<string, object> PrepareVirtualPaymentParams(Dictionary<AnalyticsEventParam, object> passedInParams, Dictionary<string, object> sendEventParams)
        {
            sendEventParams.Add("cause", TryGetValue<string>(AnalyticsEventParam.VIRTUAL_PAYMENT_CAUSE, passedInParams));
            sendEventParams.Add("currency", "coins");
            sendEventParams.Add("price", TryGetValue<int>(AnalyticsEventParam.VIRTUAL_PAYMENT_PRICE, passedInParams));
            sendEventParams.Add("amount", TryGetValue<int>(AnalyticsEventParam.VIRTUAL_PAYMENT_AMOUNT, passedInParams));
            sendEventParams.Add("purchased_item", TryGetValue<string>(AnalyticsEventParam.VIRTUAL_PAYMENT_ITEM_TYPE, passedInParams));
            sendEventParams.Add("level_number", ScenesNavigator.GameplayScene ? Configs.PlayerParams.LastLoadedLevelNum : 0);
            sendEventParams.Add("rarity", null);   // Empty param
            return sendEventParams;
        }

        /// <summary>
        /// Real-money purchase payload. The bought pack from the shop config supplies the product
        /// id, sent both as productId and as offer_name, the base price and the contents. The
        /// caller supplies the price in the user's currency, the product type and the discount
        /// data.
        /// </summary>
        private Dictionary<string, object> PreparePaymentWithRealCurrencyParams(Dictionary<AnalyticsEventParam, object> eventParams, Dictionary<string, object> sendEventParams)
        {
            sendEventParams.Add("type", TryGetValue<string>(AnalyticsEventParam.PRODUCT_TYPE, eventParams));
            var boughtPack = TryGetValue<Configs.ShopConfig.Pack>(AnalyticsEventParam.PURCHASE_PACK, eventParams);
            sendEventParams.Add("productId", boughtPack.bundleNameId);
            sendEventParams.Add("base_cost", boughtPack.priceInReal.ToString());
            sendEventParams.Add("gross_amount", TryGetValue<float>(AnalyticsEventParam.PRICE_IN_USER_CURRENCY, eventParams).ToString());
            sendEventParams.Add("currency", ShopManager.Instance.UserCurrencyShortCode());
            sendEventParams.Add("offer_name", boughtPack.bundleNameId);
            sendEventParams.Add("level_number", ScenesNavigator.GameplayScene ? Configs.PlayerParams.LastLoadedLevelNum : 0);

            // Each entry in the pack becomes a numbered pair of keys starting at 1, and coin
            // entries are also summed. For entries COINS 500, another type with 3, and COINS 200,
            // keys reward1 to reward3 are written and coins_received is 700.
            int coinsIncome = 0;
            for (int i = 0; i < boughtPack.purchases.Length; i++)
            {
                sendEventParams.Add("reward" + (i + 1) + "_type", boughtPack.purchases[i].purchaseType);
                sendEventParams.Add("reward" + (i + 1) + "_amount", boughtPack.purchases[i].count);
                if (boughtPack.purchases[i].purchaseType == Configs.ShopConfig.PurchaseType.COINS)
                {
                    coinsIncome += boughtPack.purchases[i].count;
                }
            }
            sendEventParams.Add("discount_percent", TryGetValue<int>(AnalyticsEventParam.DISCOUNT_PERCENT, eventParams));
            sendEventParams.Add("original_base_cost", TryGetValue<float>(AnalyticsEventParam.PRICE_BEFORE_DISCOUNT, eventParams));
            sendEventParams.Add("coins_received", coinsIncome);
            return sendEventParams;
        }

        /// <summary>
        /// Ad payload for every ad action, including the "request" events made by
        /// VideoRequestedEvent.
        /// </summary>
        private Dictionary<string, object> PrepareVideoAdWatchedParams(Dictionary<AnalyticsEventParam, object> eventParams, Dictionary<string, object> sendEventParams)
        {
            // Today's ad views are stored as '|'-separated entries, and their count is the number
            // of pieces: "a|b" gives 2. An empty string is checked separately when the count is
            // added, because splitting it still yields one piece.
            string videosWatchedTodayList = paramsStorage.GetStringParamValue(ParamsStorage.StoredParamType.VIDEOS_WATCHED_TODAY);
            string[] videosWatchTimes = videosWatchedTodayList.Split('|');
            string adSource = string.Empty;
            // The source is read directly rather than through TryGetValue, so a missing or empty
            // source quietly leaves string.Empty with no error log.
            if (eventParams.ContainsKey(AnalyticsEventParam.VIDEO_AD_SOURCE))
            {
                string tmpAdSource = (string)eventParams[AnalyticsEventParam.VIDEO_AD_SOURCE];
                if (!string.IsNullOrEmpty(tmpAdSource))
                {
                    adSource = tmpAdSource;
                }
            }

            // A "played" action remembers its source. A "finished" action reports the remembered
            // one in place of whatever was passed, which is null if nothing was played earlier.
            // Any other action, such as "request", keeps the source it was given.
            string videoAction = TryGetValue<string>(AnalyticsEventParam.VIDEO_AD_ACTION, eventParams);
            if (videoAction == "played")
            {
                lastPlayedAdSource = adSource;
            }
            else if (videoAction == "finished")
            {
                adSource = lastPlayedAdSource;
            }

            sendEventParams.Add("total daily ads", string.IsNullOrEmpty(videosWatchedTodayList)? 0 : videosWatchTimes.Length);
            sendEventParams.Add("location", TryGetValue<string>(AnalyticsEventParam.VIDEO_AD_LOCATION, eventParams));
            sendEventParams.Add("action", videoAction);
            sendEventParams.Add("reward 1 type", TryGetValue<string>(AnalyticsEventParam.VIDEO_AD_REWARD_TYPE, eventParams));
            sendEventParams.Add("reward 1 amount", TryGetValue<int>(AnalyticsEventParam.VIDEO_AD_REWARD_AMOUNT, eventParams));
            sendEventParams.Add("ad source", adSource);
            sendEventParams.Add("ad_type", TryGetValue<string>(AnalyticsEventParam.VIDEO_AD_TYPE, eventParams));
            sendEventParams.Add("level_number", ScenesNavigator.GameplayScene ? Configs.PlayerParams.LastLoadedLevelNum : 0);
            return sendEventParams;
        }

        /// <summary>
        /// Notification type and message come straight from the caller, with empty defaults when
        /// missing.
        /// </summary>
        private Dictionary<string, object> PrepareGameOpenedThroughNotificationParams(Dictionary<AnalyticsEventParam, object> eventParams, Dictionary<string, object> sendEventParams)
        {
            sendEventParams.Add("type", TryGetValue<string>(AnalyticsEventParam.NOTIFICATION_TYPE, eventParams));
            sendEventParams.Add("message", TryGetValue<string>(AnalyticsEventParam.NOTIFICATION_MESSAGE, eventParams));
            return sendEventParams;
        }

        /// <summary>
        /// Passes the caller's identifiers through under the keys fb_id, idfa and device_id.
        /// </summary>
        private Dictionary<string, object> PrepareFacebookConnectedParams(Dictionary<AnalyticsEventParam, object> eventParams, Dictionary<string, object> sendEventParams)
        {
            sendEventParams.Add("fb_id", TryGetValue<string>(AnalyticsEventParam.FB_ID, eventParams));
            sendEventParams.Add("idfa", TryGetValue<string>(AnalyticsEventParam.IDFA, eventParams));
            sendEventParams.Add("device_id", TryGetValue<string>(AnalyticsEventParam.FB_DEVICE_ID, eventParams));
            return sendEventParams;
        }

        /// <summary>
        /// The step number is read before the increment, so the event reports the current counter
        /// and then moves the shared counter in PlayerParams forward. A value of 4 is sent as 4 and
        /// left at 5, even if sending fails later.
        /// </summary>
        private Dictionary<string, object> PrepareTutorialStepParams(Dictionary<AnalyticsEventParam, object> eventParams, Dictionary<string, object> sendEventParams)
        {
            sendEventParams.Add("step_name", TryGetValue<string>(AnalyticsEventParam.TUTORIAL_STEP_NAME, eventParams));
            sendEventParams.Add("step_number", Configs.PlayerParams.GlobalTutorialStep);
            Configs.PlayerParams.GlobalTutorialStep++;
            return sendEventParams;
        }

        /// <summary>
        /// Friend count and life request, send and receive counters come from FacebookManager and
        /// stored values. Only the share flag, sent as 1 or 0, and its location come from the
        /// caller.
        /// </summary>
        private Dictionary<string, object> PrepareSocialEventParams(Dictionary<AnalyticsEventParam, object> eventParams, Dictionary<string, object> sendEventParams)
        {
            Debug.Log("facebook friends count " + FacebookManager.InGameFriends.Count);
            sendEventParams.Add("total_friends", FacebookManager.InGameFriends.Count);
            sendEventParams.Add("request_life", paramsStorage.GetIntParamValue(ParamsStorage.StoredParamType.LIFE_REQUESTS_NUM));
            sendEventParams.Add("send_life", paramsStorage.GetIntParamValue(ParamsStorage.StoredParamType.LIFE_SEND_NUM));
            sendEventParams.Add("receive_life", paramsStorage.GetIntParamValue(ParamsStorage.StoredParamType.LIFE_RECEIVE_NUM));
            sendEventParams.Add("share", TryGetValue<bool>(AnalyticsEventParam.IS_SHARE, eventParams) ? 1 : 0);
            sendEventParams.Add("share_location", TryGetValue<string>(AnalyticsEventParam.SHARE_LOCATION, eventParams));
            return sendEventParams;
        }

        /// <summary>
        /// Writes the payload to the Unity console as Unity rich-text colour markup, one
        /// tab-indented "key : value" line per entry, then hands the name and map to
        /// Exponea.TrackEvent. The logging only reads the dictionary.
        /// </summary>
        private void SendEventToAnalytics(string eventName, Dictionary<string, object> sendEventParams)
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("<color=yellow>");
            strBuilder.Append('{');
            strBuilder.AppendLine();
            foreach (KeyValuePair<string, object> item in sendEventParams)
            {
                strBuilder.Append('\t');
                strBuilder.Append(item.Key);
                strBuilder.Append(" : ");
                strBuilder.Append(item.Value);
                strBuilder.AppendLine();
                // After a key named coins_from_gameplay is printed, the lines that follow switch
                // from yellow to white.
                if (item.Key == "coins_from_gameplay")
                {
                    strBuilder.Append("</color>");
                    strBuilder.Append("<color=white>");
                }
            }
            strBuilder.AppendLine();
            strBuilder.Append('}');
            strBuilder.Append("</color>");
            Debug.Log("<color=yellow>send analytics event <color=green>" + eventName + "</color></color>");
            Debug.Log(strBuilder.ToString());
            Exponea.TrackEvent(eventName, sendEventParams);
        }

        /// <summary>
        /// Handler for Exponea's update event. It rebuilds the whole profile set each time it is
        /// raised, so the values reflect storage at that moment.
        /// </summary>
        private void UpdateExponeaParameters()
        {
            Exponea.UpdateExponeaParemeters(PrepareRequiredParams());
        }

        /// <summary>
        /// Reads a typed value by explicit unboxing, which needs the exact boxed type: an int
        /// stored where a float is read throws InvalidCastException, which is logged here and turns
        /// into 0. A missing key logs an error and gives the type's default (0, false or null). A
        /// stored null read as a value type throws NullReferenceException instead, which is not
        /// caught here and reaches OnNotify.
        /// </summary>
        private T TryGetValue<T>(AnalyticsEventParam paramName, Dictionary<AnalyticsEventParam, object> paramsDictionary)
        {
            if (paramsDictionary.ContainsKey(paramName))
            {
                try
                {
                    return (T)paramsDictionary[paramName];
                }
                catch (InvalidCastException ex)
                {
                    Debug.LogError("error on param " + paramName);
                    Debug.LogError(ex);
                    return default(T);
                }
            }
            else
            {
                Debug.LogError("Param " + paramName + " was not passed. Setting default value");
                return default(T);
            }
        }

        /// <summary>
        /// Handler for PluginManager's ad request event. It builds an ad event with the action
        /// "request", fixed location and type, an empty reward and the given source, and routes it
        /// through OnNotify so it takes the same preparation and error handling as other ad events.
        /// </summary>
        private void VideoRequestedEvent(string adSource)
        {
            Dictionary<AnalyticsEventParam, object> eventParams = new Dictionary<AnalyticsEventParam, object>();
            eventParams.Add(AnalyticsEventParam.VIDEO_AD_LOCATION, "gameplay_scene");
            eventParams.Add(AnalyticsEventParam.VIDEO_AD_ACTION, "request");
            eventParams.Add(AnalyticsEventParam.VIDEO_AD_REWARD_TYPE, string.Empty);
            eventParams.Add(AnalyticsEventParam.VIDEO_AD_REWARD_AMOUNT, 0);
            eventParams.Add(AnalyticsEventParam.VIDEO_AD_SOURCE, adSource);
            eventParams.Add(AnalyticsEventParam.VIDEO_AD_TYPE, "reward video");
            OnNotify(AnalyticsEvent.VIDEO_AD_WATCHED, eventParams);
        }
    }

}
