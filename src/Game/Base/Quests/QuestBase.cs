/*
 * Holds the state all quests share, the target count, the current progress and the reward, and
 * persists it per slot number under three keys: progress in quest{n}_value, the underscore-joined
 * parameters in quest{n}_params and the type name in quest{n}_type. Subclasses extend
 * GetQuestParams and AssignParams by placing their own fields ahead of the base pair, so writing
 * and parsing must keep the same order. The full constructor starts progress at 0 without touching
 * storage. The slot-number constructor reads progress back and leaves count and reward to
 * ParseStartParams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Game.Base.Quests
{
	public abstract class QuestBase
	{
		private int requiredNum;
		private int currentNum = -1;

		private string prefsParamName;
		protected QuestEventType questType;
		protected int questNum;

		public const string QUEST_PARAMS_PREFS_KEY_TEMPLATE = "quest{0}_params";
		public const string PREFS_PARAM_NAME = "quest{0}_value";

		protected QuestBase(QuestEventType eventType, int questNum, int requiredNum, int rewardNum)
		{
			questType = eventType;
			this.questNum = questNum;
			prefsParamName = string.Format(PREFS_PARAM_NAME, questNum);
			currentNum = 0;

			RewardNum = rewardNum;
			this.requiredNum = requiredNum;
		}

		protected QuestBase(QuestEventType eventType, int questNum)
		{
			questType = eventType;
			this.questNum = questNum;
			prefsParamName = string.Format(PREFS_PARAM_NAME, questNum);
			// If no progress was saved for this slot, 0 is written so that later reads find a
			// value.
			if (!PlayerPrefsElite.VerifyInt(prefsParamName))
			{
				PlayerPrefsElite.SetInt(prefsParamName, 0);
				currentNum = 0;
			}
			else
			{
				currentNum = PlayerPrefsElite.GetInt(prefsParamName);
			}
		}

		public int RewardNum { get; private set; }

		public QuestEventType QuestType
		{
			get { return questType; }
		}

		public int CompleteValue
		{
			get { return requiredNum; }
		}

		public int CurrentValue
		{
			get { return currentNum; }
		}

		public abstract bool TryUpdateQuestEvent(QuestEventType eventType, Dictionary<QuestEventParam, object> eventParams = null);
		public abstract string GetQuestText();

		/// <summary>
		/// takes string with params, where string params are delimited with '_' char.
		/// </summary>
		public void ParseStartParams(string paramsString)
		{
			string[] splitArray = paramsString.Split('_');
			AssignParams(new List<string>(splitArray));
		}

		protected virtual void AssignParams(List<string> paramsArray)
		{
			try
			{
				// The base pair is the last two tokens left after subclasses have removed theirs;
				// if either fails to parse, both fall back to 10 and 100.
				requiredNum = int.Parse(paramsArray[0]);
				paramsArray.RemoveAt(0);

				RewardNum = int.Parse(paramsArray[0]);
			}
			catch (Exception)
			{
				UnityEngine.Debug.LogError("cannot parse quest required num");
				requiredNum = 10;
				RewardNum = 100;
			}

			paramsArray.RemoveAt(0);
		}

		protected virtual List<object> GetQuestParams()
		{
			return new List<object>()
			{
				requiredNum,
				RewardNum
			};
		}

		protected void UpdateQuestRequiredValue(int addValue)
		{
			// Progress is persisted on every change; nothing here compares it with CompleteValue.
			currentNum += addValue;
			PlayerPrefsElite.SetInt(prefsParamName, currentNum);
		}

		protected T TryGetParamValue<T>(QuestEventParam paramName, Dictionary<QuestEventParam, object> paramsDictionary)
		{
			// A missing dictionary, a missing key and a wrong value type all log and return
			// default(T), which is 0 for int parameters.
			if (paramsDictionary != null && paramsDictionary.ContainsKey(paramName))
			{
				try
				{
					return (T)paramsDictionary[paramName];
				}
				catch (InvalidCastException e)
				{
					UnityEngine.Debug.LogError("error on param " + paramName);
					UnityEngine.Debug.LogError(e);

					return default(T);
				}
			}
			else
			{
				UnityEngine.Debug.LogError("Param " + paramName + " was not passed. Setting default value");
				return default(T);
			}
		}

		protected void WriteQuestParams()
		{
			StringBuilder startParams = new StringBuilder();

			List<object> questParams = GetQuestParams();
			for (int i = 0; i < questParams.Count; i++)
			{
				startParams.Append(questParams[i].ToString());
				if (i != questParams.Count - 1)
				{
					startParams.Append('_');
				}
			}

			PlayerPrefsElite.SetString(string.Format(QUEST_PARAMS_PREFS_KEY_TEMPLATE, questNum), startParams.ToString());
			PlayerPrefsElite.SetString(string.Format("quest{0}_type", questNum), QuestType.ToString());
		}
	}
}
