/*
 * Keeps analytics values for three scopes in one lazily created singleton. Stored values are
 * written through PlayerPrefsElite under the enum member's name and mirrored in a per-type cache.
 * Reads check the cache first, then load from PlayerPrefsElite and cache what comes back, so each
 * key reaches storage at most once until it is written again. Level and session values live only
 * in memory as boxed objects, and the generic getters cast them back to the caller's type.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;


namespace Game.Analytics {
    /// <summary>
    /// Only Instance can create an object, since the constructor is private.
    /// </summary>
    public class ParamsStorage {
        
        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        static ParamsStorage instance;
        /// <summary>
        /// The four caches are separate because each value type has its own PlayerPrefsElite getter
        /// and setter, so a key read as int is never answered from the float cache.
        /// </summary>
        Dictionary<StoredParamType, int> cachedIntParams;
        Dictionary<StoredParamType, string> cachedStringParams;
        Dictionary<StoredParamType, float> cachedFloatParams;
        Dictionary<StoredParamType, bool> cachedBoolParams;
        /// <summary>
        /// Values are stored as object, so an int written here is boxed and must be read back as
        /// exactly int.
        /// </summary>
        Dictionary<LevelOnlyParams, object> levelParams;
        Dictionary<SessionParams, object> sessionParams;

        ParamsStorage() {
            cachedIntParams = new Dictionary<StoredParamType, int>();
            cachedStringParams = new Dictionary<StoredParamType, string>();
            cachedFloatParams = new Dictionary<StoredParamType, float>();
            cachedBoolParams = new Dictionary<StoredParamType, bool>();
            levelParams = new Dictionary<LevelOnlyParams, object>();
            sessionParams = new Dictionary<SessionParams, object>();
        }

        /// <summary>
        /// The first access builds the object with empty caches, and every later access returns
        /// that same object.
        /// </summary>
        public static ParamsStorage Instance { get { 

                if (instance == null)
                    instance = new ParamsStorage();

                return instance;
            }
        }

        /// <summary>
        /// Keys for values kept in memory only, through WriteLevelParam and GetLevelParam; none of
        /// them reach PlayerPrefsElite.
        /// </summary>
        public enum LevelOnlyParams
        {           
            LEVEL_COMBOS_TOTAL,
            HIGHEST_HP,
            UPGRADE_BOOSTER_NUM_USED,
            CLEANSE_BOOSTER_NUM_USED,
            MAGNET_BOOSTER_NUM_USED,
            COLORING_BOOSTER_NUM_USED,
            LIGHTING_BOOSTER_NUM_USED,
            STUN_BOOSTER_NUM_USED,
            FREEZE_BOOSTER_NUM_USED,
            METEORS_BOOSTER_USED,
            ADDITIONAL_MOVES_STARTUP_BOOSTER_USED,
            ATTACK_AURA_STARTUP_BOOSTER_USED,
            CATAPULTS_STARTUP_BOOSTER_USED,
            HINTS_SHOWN,
            REWINDS_USED,
            NO_MATCHING_MOVES,
            HP_ROW1,
            HP_ROW2,
            HP_ROW3,
            WAVES_USED,
            LEVEL_START_TIME,
            MOVES_LEFT,
        }


        /// <summary>
        /// Keys for in-memory session values, written and read like the level ones but held in a
        /// separate dictionary.
        /// </summary>
        public enum SessionParams
        {
            LAST_LOADED_LEVEL_NUM,
            CONSECUTIVE_ATTEMPTS_NUM
        }

        /// <summary>
        /// The last write for a key wins, and null is accepted as a value.
        /// </summary>
        public void WriteLevelParam(LevelOnlyParams paramType, object param){

            if (levelParams.ContainsKey(paramType)) {
                levelParams[paramType] = param;
            } else {
                levelParams.Add(paramType, param);
            }
        }

        /// <summary>
        /// A missing key returns default(T). Unboxing needs the exact stored type, so a value
        /// written as int and read as float throws InvalidCastException; the catch logs it and
        /// returns 0f.
        /// </summary>
        public T GetSessionParam<T>(SessionParams paramType){

            if (sessionParams.ContainsKey(paramType)) {
                T retVal;

                try 
                {
                    retVal = (T)sessionParams[paramType];
                } 

                catch (System.InvalidCastException e) {
                    Debug.LogError(e.Data);
                    return default(T);
                }

                return retVal;
            }

            else
                return default(T);
        }

        /// <summary>
        /// Overwrites any earlier value for the key, so a later GetSessionParam sees only the
        /// newest value.
        /// </summary>
        public void WriteSessionParam(SessionParams paramType, object param){

            if (sessionParams.ContainsKey(paramType))
                sessionParams[paramType] = param;

            else
                sessionParams.Add(paramType, param);
        }

        /// <summary>
        /// Follows the same rules as GetSessionParam: a missing key or a wrong T both give
        /// default(T), and only the wrong-type case is logged.
        /// </summary>
        public T GetLevelParam<T>(LevelOnlyParams paramType){

            if (levelParams.ContainsKey(paramType)) {
                T retVal;

                try 
                {
                    retVal = (T)levelParams[paramType];
                } 

                catch (System.InvalidCastException e) {
                    Debug.LogError(e.Data);
                    return default(T);
                }

                return retVal;
            }

            else
                return default(T);
        }

        /// <summary>
        /// Writes storage first, then the cache, so the next GetStringParamValue returns val
        /// without reading storage.
        /// </summary>
        public void WriteParam(StoredParamType paramType, string val) {
            PlayerPrefsElite.SetString(paramType.ToString(), val);
            CacheParam<string>(cachedStringParams, paramType, val);
        }

        /// <summary>
        /// A cached entry wins over storage, so a value changed in PlayerPrefsElite by other code
        /// is not seen here once cached.
        /// </summary>
        public string GetStringParamValue(StoredParamType paramType){

            string retVal;

            if (cachedStringParams.ContainsKey(paramType))
                retVal = cachedStringParams[paramType];
            
            else 
            {
                // Whatever comes back for a key that was never written is cached too, so later
                // reads return it without reading storage again.
                retVal = PlayerPrefsElite.GetString(paramType.ToString());
                CacheParam<string>(cachedStringParams, paramType, retVal);
            }

            return retVal;


        }

        /// <summary>
        /// The key is paramType.ToString(), so renaming a StoredParamType member moves the value to
        /// a new key, and earlier saved values are no longer read.
        /// </summary>
        public void WriteParam(StoredParamType paramType, float val) {
            PlayerPrefsElite.SetFloat(paramType.ToString(), val);
            CacheParam<float>(cachedFloatParams, paramType, val);
        }

        public float GetFloatParamValue(StoredParamType paramType){

            float retVal;

            if (cachedFloatParams.ContainsKey(paramType))
                retVal = cachedFloatParams[paramType];

            else 
            {
                retVal = PlayerPrefsElite.GetFloat(paramType.ToString());
                CacheParam<float>(cachedFloatParams, paramType, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Writes the int under the enum member's name and replaces any cached int for it.
        /// </summary>
        public void WriteParam(StoredParamType paramType, int val) {
            PlayerPrefsElite.SetInt(paramType.ToString(), val);
            CacheParam<int>(cachedIntParams, paramType, val);
        }

        public int GetIntParamValue(StoredParamType paramType){

            int retVal;

            if (cachedIntParams.ContainsKey(paramType))
                retVal = cachedIntParams[paramType];

            else 
            {
                retVal = PlayerPrefsElite.GetInt(paramType.ToString());
                CacheParam<int>(cachedIntParams, paramType, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Stored through SetBoolean, so it must be read back with GetBoolParamValue to reach the
        /// matching getter.
        /// </summary>
        public void WriteParam(StoredParamType paramType, bool val) {
            PlayerPrefsElite.SetBoolean(paramType.ToString(), val);
            CacheParam<bool>(cachedBoolParams, paramType, val);
        }

        public bool GetBoolParamValue(StoredParamType paramType){

            bool retVal;

            if (cachedBoolParams.ContainsKey(paramType))
                retVal = cachedBoolParams[paramType];
         
            else 
            {
                retVal = PlayerPrefsElite.GetBoolean(paramType.ToString());
                CacheParam<bool>(cachedBoolParams, paramType, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Adds or replaces the entry so that the cache always holds the last value written or
        /// loaded for the key.
        /// </summary>
        void CacheParam<T>(Dictionary<StoredParamType, T> cacheDictionary, StoredParamType paramType, T val){

            if (cacheDictionary.ContainsKey(paramType))
                cacheDictionary[paramType] = val;

            else
                cacheDictionary.Add(paramType, val);
                
        }

        /// <summary>
        /// The member names double as the PlayerPrefsElite keys for the four WriteParam overloads
        /// and their getters.
        /// </summary>
        public enum StoredParamType {
            WINS_TOTAL,
            LOSES_TOTAL,
            LEVELS_WON_72HRS,
            LEVELS_PLAYED_72HRS,
            WIN_STREAK,
            BEST_WIN_STREAK,
            TOTAL_PAYMENTS,
            TOTAL_USD_SPENT,
            VIDEO_ADS_WATCHED,
            USER_PAYER,
            COINS_FROM_IAPS,
            COINS_FROM_GAME,
            CURRENT_LOSING_STREAK,
            BIGGEST_LOSING_STREAK,
            LOSE_STREAK_LEVEL_NUM,
            WAS_FIRST_RUN,
            VIDEOS_WATCHED_TODAY,
            LIFE_REQUESTS_NUM,
            LIFE_SEND_NUM,
            LIFE_RECEIVE_NUM,
            LEVELS_ATTEMPTS,
            MAX_DAILY_REWARD_NUM
           
        }
    }
}
