/*
 * Keeps gameplay, payment, ad and social statistics up to date in ParamsStorage by reacting to
 * analytics events. OnNotify routes each event type to a handler that reads the current stored
 * value, changes it and writes it back. Level-scoped counters are reset on LEVEL_START and then
 * added to by later in-level events. Lifetime totals, streaks and rolling timestamp lists go
 * through the persistent params. Two timestamp lists are loaded from storage on first use and then
 * kept in memory for the life of the instance.
 */
using Game.Base;
using Boosters = Game.Base.Boosters;
using Game.Base.Configs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Game.Analytics
{
	public class AnalyticsParamsObserver : IAnalyticsObserver, IGameObserver
	{
		// 72 hours
		List<DateTime> winTimeStamps;

		/// <summary>
		/// In-memory cache of level start times from the last 72 hours; it stays null until the
		/// first LEVEL_START loads it from LEVELS_PLAYED_72HRS.
		/// </summary>
		List<DateTime> levelStartTimeStamps;

		/// <summary>
		/// Shared singleton store that every handler reads from and writes to.
		/// </summary>
		ParamsStorage paramsStorage;

		/// <summary>
		/// The storage singleton is captured once here, so every later event works on that same
		/// instance.
		/// </summary>
		internal AnalyticsParamsObserver ()
		{
			paramsStorage = ParamsStorage.Instance;
		}

		/// <summary>
		/// Handlers that take eventParams call ContainsKey or the indexer on it, so callers must
		/// pass a dictionary for those events; only the default branch can run with the null
		/// default. Unknown event types are ignored.
		/// </summary>
		public void OnNotify (AnalyticsEvent eventType, Dictionary<AnalyticsEventParam, object> eventParams = null)
		{
			switch (eventType)
			{
				case AnalyticsEvent.LEVEL_WIN:
					UpdateParamsOnLevelWin ();
					break;
				case AnalyticsEvent.LEVEL_LOSE:
					UpdateParamsOnLevelLose ();
					break;
				// Clearing must come first: UpdateParamsOnLevelStart writes the startup booster
				// flags, and a later clear would reset them to false.
				case AnalyticsEvent.LEVEL_START:
					ClearParamsOnLevelStart ();
					UpdateParamsOnLevelStart (eventParams);
					break;
				case AnalyticsEvent.PAYMENT_WITH_REAL_CURRENCY:
					UpdateParamsOnPaymentWithReal (eventParams);
					break;
				case AnalyticsEvent.VIDEO_AD_WATCHED:
					UpdateParamsOnVideoAdWatched (eventParams);
					break;
				case AnalyticsEvent.COINS_GAINED_FROM_GAME:
					UpdateParamsOnCoinsGained (eventParams);
					break;
				case AnalyticsEvent.UNITS_MATCHED:
					UpdateParamsOnUnitsMatched (eventParams);
					break;
				// The three counters below go up by one per event and are set back to zero on each
				// LEVEL_START.
				case AnalyticsEvent.HINT_SHOWN:
					paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.HINTS_SHOWN, paramsStorage.GetLevelParam<int> (ParamsStorage.LevelOnlyParams.HINTS_SHOWN) + 1);
					break;
				case AnalyticsEvent.REWIND_USED:
					paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.REWINDS_USED, paramsStorage.GetLevelParam<int> (ParamsStorage.LevelOnlyParams.REWINDS_USED) + 1);
					break;
				case AnalyticsEvent.NO_MATCHING_MOVE:
					paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.NO_MATCHING_MOVES, paramsStorage.GetLevelParam<int> (ParamsStorage.LevelOnlyParams.NO_MATCHING_MOVES) + 1);
					break;
				case AnalyticsEvent.ATTACK_STARTED:
					UpdateParamsOnAttackStarted (eventParams);
					break;
				// Unlike the other handlers, this reads REQUESTS_NUM with no ContainsKey check, so
				// a missing key throws instead of logging; the requested count is added to the
				// lifetime total.
				case AnalyticsEvent.LIFE_REQUESTED:
					paramsStorage.WriteParam (ParamsStorage.StoredParamType.LIFE_REQUESTS_NUM, paramsStorage.GetIntParamValue (ParamsStorage.StoredParamType.LIFE_REQUESTS_NUM) + (int)eventParams[AnalyticsEventParam.REQUESTS_NUM]);
					break;
				case AnalyticsEvent.LIFE_SENT:
					UpdateParamsOnLifeSent (eventParams);
					break;
				case AnalyticsEvent.LIFE_RECEIVED:
					UpdateParamsOnLifeReceived (eventParams);
					break;
				case AnalyticsEvent.BOOSTER_USED:
					UpdateParamsOnBoosterUsed (eventParams);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Adds one to the per-level counter for the booster that was used. Any booster type not
		/// listed below keeps the UPGRADE_BOOSTER_NUM_USED default, so it counts as a TRAINING use.
		/// </summary>
		private void UpdateParamsOnBoosterUsed (Dictionary<AnalyticsEventParam, object> eventParams)
		{
			if (eventParams.ContainsKey (AnalyticsEventParam.USED_BOOSTER_TYPE))
			{
				var boosterType = (Boosters.BoosterType)eventParams[AnalyticsEventParam.USED_BOOSTER_TYPE];
				var paramName = ParamsStorage.LevelOnlyParams.UPGRADE_BOOSTER_NUM_USED;
				switch (boosterType)
				{
					case Boosters.BoosterType.TRAINING:
						paramName = ParamsStorage.LevelOnlyParams.UPGRADE_BOOSTER_NUM_USED;
						break;
					case Boosters.BoosterType.COLORING:
						paramName = ParamsStorage.LevelOnlyParams.COLORING_BOOSTER_NUM_USED;
						break;
					case Boosters.BoosterType.UNION:
						paramName = ParamsStorage.LevelOnlyParams.MAGNET_BOOSTER_NUM_USED;
						break;
					case Boosters.BoosterType.LIGHTING:
						paramName = ParamsStorage.LevelOnlyParams.LIGHTING_BOOSTER_NUM_USED;
						break;
					case Boosters.BoosterType.METEORS:
						paramName = ParamsStorage.LevelOnlyParams.METEORS_BOOSTER_USED;
						break;
					case Boosters.BoosterType.FREEZE:
						paramName = ParamsStorage.LevelOnlyParams.FREEZE_BOOSTER_NUM_USED;
						break;
					case Boosters.BoosterType.STUN:
						paramName = ParamsStorage.LevelOnlyParams.STUN_BOOSTER_NUM_USED;
						break;
					case Boosters.BoosterType.CLEANSE:
						paramName = ParamsStorage.LevelOnlyParams.CLEANSE_BOOSTER_NUM_USED;
						break;
					default:
						break;
				}
				int prevValue = paramsStorage.GetLevelParam<int> (paramName);
				paramsStorage.WriteLevelParam (paramName, prevValue + 1);
			}
			else
			{
				Debug.LogError ("param " + AnalyticsEventParam.USED_BOOSTER_TYPE + " was not passed");
			}
		}

		/// <summary>
		/// Adds the passed life count to the lifetime received total, or logs an error and changes
		/// nothing if the count is missing.
		/// </summary>
		private void UpdateParamsOnLifeReceived (Dictionary<AnalyticsEventParam, object> eventParams)
		{
			if (eventParams.ContainsKey (AnalyticsEventParam.LIFE_RECEIVED_NUM))
			{
				paramsStorage.WriteParam (ParamsStorage.StoredParamType.LIFE_RECEIVE_NUM, paramsStorage.GetIntParamValue (ParamsStorage.StoredParamType.LIFE_RECEIVE_NUM) + (int)eventParams[AnalyticsEventParam.LIFE_RECEIVED_NUM]);
			}
			else
			{
				Debug.LogError ("param " + AnalyticsEventParam.LIFE_RECEIVED_NUM + " was not passed");
			}
		}

		/// <summary>
		/// Adds the passed life count to the lifetime sent total, or logs an error and changes
		/// nothing if the count is missing.
		/// </summary>
		private void UpdateParamsOnLifeSent (Dictionary<AnalyticsEventParam, object> eventParams)
		{
			if (eventParams.ContainsKey (AnalyticsEventParam.LIFE_SENT_NUM))
			{
				paramsStorage.WriteParam (ParamsStorage.StoredParamType.LIFE_SEND_NUM, paramsStorage.GetIntParamValue (ParamsStorage.StoredParamType.LIFE_SEND_NUM) + (int)eventParams[AnalyticsEventParam.LIFE_SENT_NUM]);
			}
			else
			{
				Debug.LogError ("param " + AnalyticsEventParam.LIFE_SENT_NUM + " was not passed");
			}
		}

		/// <summary>
		/// Resets every level-only param to its starting value at the start of a level: zero for
		/// counters, false for startup booster flags, and Time.time for the start time.
		/// </summary>
		void ClearParamsOnLevelStart ()
		{
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.LEVEL_START_TIME, Time.time);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.LEVEL_COMBOS_TOTAL, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.HIGHEST_HP, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.UPGRADE_BOOSTER_NUM_USED, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.CLEANSE_BOOSTER_NUM_USED, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.MAGNET_BOOSTER_NUM_USED, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.COLORING_BOOSTER_NUM_USED, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.LIGHTING_BOOSTER_NUM_USED, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.STUN_BOOSTER_NUM_USED, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.FREEZE_BOOSTER_NUM_USED, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.METEORS_BOOSTER_USED, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.ADDITIONAL_MOVES_STARTUP_BOOSTER_USED, false);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.ATTACK_AURA_STARTUP_BOOSTER_USED, false);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.CATAPULTS_STARTUP_BOOSTER_USED, false);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.HINTS_SHOWN, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.REWINDS_USED, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.NO_MATCHING_MOVES, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.HP_ROW1, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.HP_ROW2, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.HP_ROW3, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.WAVES_USED, 0);
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.MOVES_LEFT, 0);
		}

		/// <summary>
		/// Runs once per attack wave. Each row's HP and the unused moves are added to running
		/// per-level sums rather than kept as a maximum; for example, row-1 HP of 10 and then 7
		/// gives HP_ROW1 = 17. WAVES_USED goes up by one even when some keys are missing, so the
		/// sums can be divided by it.
		/// </summary>
		void UpdateParamsOnAttackStarted (Dictionary<AnalyticsEventParam, object> eventParams)
		{
			if (eventParams.ContainsKey (AnalyticsEventParam.PLAYER_HEALTH_ROW1))
			{
				var value = (int)eventParams[AnalyticsEventParam.PLAYER_HEALTH_ROW1];
				paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.HP_ROW1, paramsStorage.GetLevelParam<int> (ParamsStorage.LevelOnlyParams.HP_ROW1) + value);
			}
			else
			{
				Debug.LogError ("param " + AnalyticsEventParam.PLAYER_HEALTH_ROW1 + " was not passed");
			}

			if (eventParams.ContainsKey (AnalyticsEventParam.PLAYER_HEALTH_ROW2))
			{
				var value = (int)eventParams[AnalyticsEventParam.PLAYER_HEALTH_ROW2];
				paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.HP_ROW2, paramsStorage.GetLevelParam<int> (ParamsStorage.LevelOnlyParams.HP_ROW2) + value);
			}
			else
			{
				Debug.LogError ("param " + AnalyticsEventParam.PLAYER_HEALTH_ROW2 + " was not passed");
			}

			if (eventParams.ContainsKey (AnalyticsEventParam.PLAYER_HEALTH_ROW3))
			{
				var value = (int)eventParams[AnalyticsEventParam.PLAYER_HEALTH_ROW3];
				paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.HP_ROW3, paramsStorage.GetLevelParam<int> (ParamsStorage.LevelOnlyParams.HP_ROW3) + value);
			}
			else
			{
				Debug.LogError ("param " + AnalyticsEventParam.PLAYER_HEALTH_ROW3 + " was not passed");
			}

			if (eventParams.ContainsKey (AnalyticsEventParam.UNUSED_MOVES))
			{
				var value = (int)eventParams[AnalyticsEventParam.UNUSED_MOVES];
				paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.MOVES_LEFT, paramsStorage.GetLevelParam<int> (ParamsStorage.LevelOnlyParams.MOVES_LEFT) + value);
			}
			else
			{
				Debug.LogError ("param " + AnalyticsEventParam.UNUSED_MOVES + " was not passed");
			}

			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.WAVES_USED, paramsStorage.GetLevelParam<int> (ParamsStorage.LevelOnlyParams.WAVES_USED) + 1);
		}

		/// <summary>
		/// Each match adds one to the combo count, whether or not HP was passed. HIGHEST_HP keeps
		/// the maximum HP after matching: stored 12, new 9 leaves 12, and new 15 writes 15.
		/// </summary>
		void UpdateParamsOnUnitsMatched (Dictionary<AnalyticsEventParam, object> eventParams)
		{
			paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.LEVEL_COMBOS_TOTAL, paramsStorage.GetLevelParam<int> (ParamsStorage.LevelOnlyParams.LEVEL_COMBOS_TOTAL) + 1);

			if (eventParams.ContainsKey (AnalyticsEventParam.HP_AFTER_MATCHING))
			{
				var newAfterMatchingHp = (int)eventParams[AnalyticsEventParam.HP_AFTER_MATCHING];
				var prevHighestHp = paramsStorage.GetLevelParam<int> (ParamsStorage.LevelOnlyParams.HIGHEST_HP);
				if (newAfterMatchingHp > prevHighestHp)
				{
					paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.HIGHEST_HP, newAfterMatchingHp);
				}
			}
			else
			{
				Debug.LogError ("param " + AnalyticsEventParam.HP_AFTER_MATCHING + " was not passed");
			}
		}

		/// <summary>
		/// Updates the lifetime win total, the rolling 72-hour win list and the win streaks. The
		/// lose streak is not reset here.
		/// </summary>
		void UpdateParamsOnLevelWin ()
		{
			// accounting for total wins
			var wins_total = paramsStorage.GetIntParamValue (ParamsStorage.StoredParamType.WINS_TOTAL);
			paramsStorage.WriteParam (ParamsStorage.StoredParamType.WINS_TOTAL, wins_total + 1);

			// Loads the cached list on the first win only. Segments that cannot be parsed, such as
			// the single empty segment of an empty stored string, are dropped.
			if (winTimeStamps == null)
			{
				var writtenTimestamps = paramsStorage.GetStringParamValue (ParamsStorage.StoredParamType.LEVELS_WON_72HRS);
				var splitted = writtenTimestamps.Split ('|');
				winTimeStamps = new List<DateTime> (splitted.Length);
				for (int i = 0; i < splitted.Length; i++)
				{
					DateTime time;
					if (DateTime.TryParse (splitted[i], out time))
					{
						winTimeStamps.Add (time);
					}
				}
			}

			// add new win timestamp
			winTimeStamps.Add (DateTime.Now);
			// process
			winTimeStamps = winTimeStamps.Where (item => {
				return (DateTime.Now - item).TotalHours <= 72;
			}).ToList ();

			// Saves as entries joined by '|'. DateTime.ToString and TryParse both use the current
			// culture, so saving and reloading must run under the same culture.
			StringBuilder stringBuilder = new StringBuilder ();
			for (int i = 0; i < winTimeStamps.Count; i++)
			{
				stringBuilder.Append (winTimeStamps[i].ToString ());
				stringBuilder.Append ('|');
			}

			stringBuilder.Remove (stringBuilder.Length - 1, 1);

			paramsStorage.WriteParam (ParamsStorage.StoredParamType.LEVELS_WON_72HRS, stringBuilder.ToString ());

			// winstreak
			var prevWinStreak = paramsStorage.GetIntParamValue (ParamsStorage.StoredParamType.WIN_STREAK);
			var currentWinStrek = prevWinStreak + 1;

			paramsStorage.WriteParam (ParamsStorage.StoredParamType.WIN_STREAK, currentWinStrek);

			// max win streak
			var writtenMaxWinStreak = paramsStorage.GetIntParamValue (ParamsStorage.StoredParamType.BEST_WIN_STREAK);
			if (currentWinStrek > writtenMaxWinStreak)
			{
				paramsStorage.WriteParam (ParamsStorage.StoredParamType.BEST_WIN_STREAK, currentWinStrek);
			}
		}

		/// <summary>
		/// Adds one to the lifetime loss total, sets the win streak to zero and updates the lose
		/// streak for the current level.
		/// </summary>
		void UpdateParamsOnLevelLose ()
		{
			// accounting for total loses
			var loses_total = paramsStorage.GetIntParamValue (ParamsStorage.StoredParamType.LOSES_TOTAL);
			paramsStorage.WriteParam (ParamsStorage.StoredParamType.LOSES_TOTAL, loses_total + 1);

			// winstreak
			paramsStorage.WriteParam (ParamsStorage.StoredParamType.WIN_STREAK, 0);

			var writtenloseStreakLevel = paramsStorage.GetIntParamValue (ParamsStorage.StoredParamType.LOSE_STREAK_LEVEL_NUM);

			int currentLosStrek;

			// Losses count as a streak only while they are on the same level. For example, losing
			// level 5 twice gives 2, and then losing level 6 gives 1. The level number is saved at
			// the end so the next loss can compare against it.
			if (PlayerParams.LastLoadedLevelNum == writtenloseStreakLevel)
			{
				currentLosStrek = paramsStorage.GetIntParamValue (ParamsStorage.StoredParamType.CURRENT_LOSING_STREAK);

				currentLosStrek++;
				paramsStorage.WriteParam (ParamsStorage.StoredParamType.CURRENT_LOSING_STREAK, currentLosStrek);
			}
			else
			{
				currentLosStrek = 1;
				paramsStorage.WriteParam (ParamsStorage.StoredParamType.CURRENT_LOSING_STREAK, currentLosStrek);
			}

			// max lose streak
			var writtenMaxLoseStreak = paramsStorage.GetIntParamValue (ParamsStorage.StoredParamType.BIGGEST_LOSING_STREAK);
			if (currentLosStrek > writtenMaxLoseStreak)
			{
				paramsStorage.WriteParam (ParamsStorage.StoredParamType.BIGGEST_LOSING_STREAK, currentLosStrek);
			}

			paramsStorage.WriteParam (ParamsStorage.StoredParamType.LOSE_STREAK_LEVEL_NUM, PlayerParams.LastLoadedLevelNum);
		}

		/// <summary>
		/// Runs after ClearParamsOnLevelStart. It records the startup booster flags, adds to the
		/// 72-hour start list and the per-level attempt counts, and tracks back-to-back attempts
		/// within the session.
		/// </summary>
		void UpdateParamsOnLevelStart (Dictionary<AnalyticsEventParam, object> eventParams)
		{
			if (eventParams.ContainsKey (AnalyticsEventParam.ADDITIONAL_MOVES_BOOSTER_USED))
			{
				paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.ADDITIONAL_MOVES_STARTUP_BOOSTER_USED, eventParams[AnalyticsEventParam.ADDITIONAL_MOVES_BOOSTER_USED]);
			}
			else
			{
				Debug.LogError ("param " + AnalyticsEventParam.ADDITIONAL_MOVES_BOOSTER_USED + " was not passed");
			}
			if (eventParams.ContainsKey (AnalyticsEventParam.ATTACK_AURA_BOOSTER_USED))
			{
				paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.ATTACK_AURA_STARTUP_BOOSTER_USED, eventParams[AnalyticsEventParam.ATTACK_AURA_BOOSTER_USED]);
			}
			else
			{
				Debug.LogError ("param " + AnalyticsEventParam.ATTACK_AURA_BOOSTER_USED + " was not passed");
			}
			if (eventParams.ContainsKey (AnalyticsEventParam.CATAPULTS_BOOSTER_USED))
			{
				paramsStorage.WriteLevelParam (ParamsStorage.LevelOnlyParams.CATAPULTS_STARTUP_BOOSTER_USED, eventParams[AnalyticsEventParam.CATAPULTS_BOOSTER_USED]);
			}
			else
			{
				Debug.LogError ("param " + AnalyticsEventParam.CATAPULTS_BOOSTER_USED + " was not passed");
			}

			// Works like the win list: storage is parsed once, and each start adds the current
			// time, drops entries older than 72 hours and writes the list back.
			if (levelStartTimeStamps == null)
			{
				var writtenTimestamps = paramsStorage.GetStringParamValue (ParamsStorage.StoredParamType.LEVELS_PLAYED_72HRS);
				var splitted = writtenTimestamps.Split ('|');
				levelStartTimeStamps = new List<DateTime> (splitted.Length);
				for (int i = 0; i < splitted.Length; i++)
				{
					DateTime time;
					if (DateTime.TryParse (splitted[i], out time))
					{
						levelStartTimeStamps.Add (time);
					}
				}
			}

			// add new level start timestamp
			levelStartTimeStamps.Add (DateTime.Now);
			// process
			levelStartTimeStamps = levelStartTimeStamps.Where (item => {
				return (DateTime.Now - item).TotalHours <= 72;
			}).ToList ();

			StringBuilder stringBuilder = new StringBuilder ();
			for (int i = 0; i < levelStartTimeStamps.Count; i++)
			{
				stringBuilder.Append (levelStartTimeStamps[i].ToString ());
				stringBuilder.Append ('|');
			}

			stringBuilder.Remove (stringBuilder.Length - 1, 1);

			paramsStorage.WriteParam (ParamsStorage.StoredParamType.LEVELS_PLAYED_72HRS, stringBuilder.ToString ());


			// Attempts are stored as level:count pairs joined by '|'. For example, "3:2|4:1" after
			// loading level 4 becomes 4 → 2, and a level not yet present is added with 1.
			var attemptsDictionary = Helpers.ParseStringAsDictionary<int, int> (paramsStorage.GetStringParamValue (ParamsStorage.StoredParamType.LEVELS_ATTEMPTS), '|', ':', int.Parse, int.Parse);
			if (attemptsDictionary.ContainsKey (PlayerParams.LastLoadedLevelNum))
			{
				attemptsDictionary[PlayerParams.LastLoadedLevelNum] += 1;
			}
			else attemptsDictionary.Add (PlayerParams.LastLoadedLevelNum, 1);

			paramsStorage.WriteParam (ParamsStorage.StoredParamType.LEVELS_ATTEMPTS, Helpers.ConvertDictionaryToString (attemptsDictionary, '|', ':'));


			// Consecutive attempts are kept in session params only, so they start over with each
			// session. Retrying level 8 three times in a row gives 3, and moving to another level
			// resets the count to 1.
			var prevLevelNum = paramsStorage.GetSessionParam<int> (ParamsStorage.SessionParams.LAST_LOADED_LEVEL_NUM);

			var consecutiveAttempts = paramsStorage.GetSessionParam<int> (ParamsStorage.SessionParams.CONSECUTIVE_ATTEMPTS_NUM);

			if (prevLevelNum == PlayerParams.LastLoadedLevelNum)
			{
				consecutiveAttempts++;
			}
			else
			{
				consecutiveAttempts = 1;
			}

			// сохраняем их в параметры сессии
			paramsStorage.WriteSessionParam (ParamsStorage.SessionParams.LAST_LOADED_LEVEL_NUM, PlayerParams.LastLoadedLevelNum);
			paramsStorage.WriteSessionParam (ParamsStorage.SessionParams.CONSECUTIVE_ATTEMPTS_NUM, consecutiveAttempts);
		}

		/// <summary>
		/// Adds one to the payment count for every payment. The USD total and the payer flag change
		/// only when a price is passed, and the price must be boxed as a float.
		/// </summary>
		void UpdateParamsOnPaymentWithReal (Dictionary<AnalyticsEventParam, object> eventParams)
		{
			// accounting for total pay events
			var total_pay_event = paramsStorage.GetIntParamValue (ParamsStorage.StoredParamType.TOTAL_PAYMENTS);
			paramsStorage.WriteParam (ParamsStorage.StoredParamType.TOTAL_PAYMENTS, total_pay_event + 1);

			// accounting for the amount of money spent
			if (eventParams.ContainsKey (AnalyticsEventParam.PAYMENT_PRICE_USD))
			{
				var price = (float)eventParams[AnalyticsEventParam.PAYMENT_PRICE_USD];
				var prev_price_val = paramsStorage.GetFloatParamValue (ParamsStorage.StoredParamType.TOTAL_USD_SPENT);
				paramsStorage.WriteParam (ParamsStorage.StoredParamType.TOTAL_USD_SPENT, prev_price_val + price);

				// mark the user as a payer
				var user_payer = paramsStorage.GetBoolParamValue (ParamsStorage.StoredParamType.USER_PAYER);
				if (!user_payer)
				{
					paramsStorage.WriteParam (ParamsStorage.StoredParamType.USER_PAYER, true);
				}
			}
			else
			{
				Debug.LogError ("param " + AnalyticsEventParam.PAYMENT_PRICE_USD + " was not passed");
			}

			if (eventParams.ContainsKey (AnalyticsEventParam.PURCHASE_PACK))
			{
				var purchasePack = (ShopConfig.Pack)eventParams[AnalyticsEventParam.PURCHASE_PACK];
				// Only the first COINS entry in the pack is added, because the loop breaks after
				// it.
				for (int i = 0; i < purchasePack.purchases.Length; i++)
				{
					if (purchasePack.purchases[i].purchaseType == ShopConfig.PurchaseType.COINS)
					{
						var prevValue = paramsStorage.GetIntParamValue (ParamsStorage.StoredParamType.COINS_FROM_IAPS);
						paramsStorage.WriteParam (ParamsStorage.StoredParamType.COINS_FROM_IAPS, prevValue + purchasePack.purchases[i].count);
						break;
					}
				}
			}
			else
			{
				Debug.LogError ("param " + AnalyticsEventParam.PURCHASE_PACK + " was not passed");
			}
		}

		/// <summary>
		/// Only the "finished" action counts; any other action, or a missing action, is ignored
		/// without a log. Unlike the 72-hour lists, the day list is reloaded from storage on every
		/// call.
		/// </summary>
		void UpdateParamsOnVideoAdWatched (Dictionary<AnalyticsEventParam, object> eventParams)
		{
			if (eventParams.ContainsKey (AnalyticsEventParam.VIDEO_AD_ACTION))
			{
				var videoAction = (string)eventParams[AnalyticsEventParam.VIDEO_AD_ACTION];

				if (videoAction == "finished")
				{

					// accounting for total amount of watched video ads
					var amountAdsWatched = paramsStorage.GetIntParamValue (ParamsStorage.StoredParamType.VIDEO_ADS_WATCHED);
					paramsStorage.WriteParam (ParamsStorage.StoredParamType.VIDEO_ADS_WATCHED, amountAdsWatched + 1);

					// now let's process todays' video watchings
					var writtenDaysVideoWatching = paramsStorage.GetStringParamValue (ParamsStorage.StoredParamType.VIDEOS_WATCHED_TODAY);
					var splitted = writtenDaysVideoWatching.Split ('|');
					List<DateTime> vidosWatchedToday = new List<DateTime> (splitted.Length);

					for (int i = 0; i < splitted.Length; i++)
					{
						DateTime time;
						if (DateTime.TryParse (splitted[i], out time))
						{
							vidosWatchedToday.Add (time);
						}
					}

					// add new video timestamp
					vidosWatchedToday.Add (DateTime.Now);
					// process
					vidosWatchedToday = vidosWatchedToday.Where (item => {
						return item.Date == DateTime.Today;
					}).ToList ();

					StringBuilder stringBuilder = new StringBuilder ();
					for (int i = 0; i < vidosWatchedToday.Count; i++)
					{
						stringBuilder.Append (vidosWatchedToday[i].ToString ());
						stringBuilder.Append ('|');
					}

					stringBuilder.Remove (stringBuilder.Length - 1, 1);

					paramsStorage.WriteParam (ParamsStorage.StoredParamType.VIDEOS_WATCHED_TODAY, stringBuilder.ToString ());
				}
			}
		}

		/// <summary>
		/// Adds the gained coins to the lifetime in-game total; a missing count is ignored without
		/// a log.
		/// </summary>
		void UpdateParamsOnCoinsGained (Dictionary<AnalyticsEventParam, object> eventParams)
		{
			if (eventParams.ContainsKey (AnalyticsEventParam.COINS_GAINED_NUM))
			{
				var prevTotal = paramsStorage.GetIntParamValue (ParamsStorage.StoredParamType.COINS_FROM_GAME);
				var gained = (int)eventParams[AnalyticsEventParam.COINS_GAINED_NUM];

				paramsStorage.WriteParam (ParamsStorage.StoredParamType.COINS_FROM_GAME, prevTotal + gained);
			}
		}
	}
}
