/*
 * Keeps up to three active quests in a static array shared by all observer instances, loads them
 * from player prefs, forwards game events to them and replaces a completed quest with a newly
 * drawn one. Quests exist only once PlayerParams.AvailableLevelNum exceeds 7; before that the
 * array is empty and ActiveQuests retries the load on each access. ReadActiveQuests restores saved
 * slots or seeds the three start quests from config. CreateNewQuest picks a replacement from the
 * config lists, skipping entries recorded in used_quests, entries that clash with active quests
 * and entries of the wrong duration for the slot.
 */
using Game.Base.Configs;
using Game.Base.Units;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game.Base.Quests
{
	public class QuestEventsObserver : IQuestsObserver, IGameObserver
	{
		private static QuestBase[] activeQuests;

		public const string QUEST_TYPE_PREFS_KEY_TEMPLATE = "quest{0}_type";
		public const int MAX_QUESTS_NUM = 3;

		static QuestEventsObserver()
		{
			if (PlayerParams.AvailableLevelNum > 7)
			{
				activeQuests = ReadActiveQuests();
			}
			else
			{
				activeQuests = new QuestBase[0];
			}
		}

		public static QuestBase[] ActiveQuests
		{
			get
			{
				// The reload runs only while the array is empty, so a saved set is read once the
				// level threshold is reached after startup.
				if (activeQuests.Length == 0 && PlayerParams.AvailableLevelNum > 7)
				{
					activeQuests = ReadActiveQuests();
				}

				return activeQuests;
			}
		}

		public void OnNotify(QuestEventType eventType, Dictionary<QuestEventParam, object> eventParams = null)
		{
			bool acceptedEvent = false;
			// Every quest sees every event and decides by itself whether the event applies to it.
			for (int i = 0; i < activeQuests.Count(); i++)
			{
				acceptedEvent = activeQuests[i].TryUpdateQuestEvent(eventType, eventParams);
			}
		}

		public bool QuestActive(QuestEventType questType)
		{
			return Array.Exists(activeQuests, item => item.QuestType == questType);
		}

		public static void CompleteQuest(int questIndex)
		{
			// Stored progress is zeroed here because the full constructor used by CreateNewQuest
			// sets progress only in memory; that constructor does rewrite the type and params keys
			// cleared next.
			PlayerPrefsElite.SetInt(string.Format(QuestBase.PREFS_PARAM_NAME, questIndex), 0);
			PlayerPrefsElite.SetString(string.Format(QUEST_TYPE_PREFS_KEY_TEMPLATE, questIndex), string.Empty);
			PlayerPrefsElite.SetString(string.Format(QuestBase.QUEST_PARAMS_PREFS_KEY_TEMPLATE, questIndex), string.Empty);

			// The completed quest is still in its slot while CreateNewQuest runs, so its type,
			// color and level count as active when candidates are filtered.
			activeQuests[questIndex] = CreateNewQuest(questIndex);
		}

		private static QuestBase[] ReadActiveQuests()
		{
			QuestBase[] activeQuests = new QuestBase[MAX_QUESTS_NUM];

			int i = 0;
			// Slots are read in order and the loop stops at the first slot without a saved type,
			// so no slot after a gap is read.
			for (; i < MAX_QUESTS_NUM; i++)
			{
				string questTypePrefKey = string.Format(QUEST_TYPE_PREFS_KEY_TEMPLATE, i);
				if (UnityEngine.PlayerPrefs.HasKey(questTypePrefKey))
				{
					QuestEventType type = (QuestEventType)Enum.Parse(typeof(QuestEventType), PlayerPrefsElite.GetString(questTypePrefKey));
					switch (type)
					{
						case QuestEventType.CREATE_KNIGHTS:
							activeQuests[i] = new CreateKnightsQuest(i);
							break;
						case QuestEventType.DESTROY_ENEMIE:
							activeQuests[i] = new DestroyEnemiesQuest(i);
							break;
						case QuestEventType.START_ATTACK:
							activeQuests[i] = new StartAttackQuest(i);
							break;
						case QuestEventType.LEVEL_PASS:
							activeQuests[i] = new PassLevelQuest(i);
							break;
						case QuestEventType.MATCH_KNIGHTS:
							activeQuests[i] = new MatchKnightsQuest(i);
							break;
					}

					// The saved type picks the class and the slot-number constructor restores
					// progress; the remaining fields come from the saved params string.
					activeQuests[i].ParseStartParams(PlayerPrefsElite.GetString(string.Format(QuestBase.QUEST_PARAMS_PREFS_KEY_TEMPLATE, i)));
				}
				else
				{
					break;
				}
			}

			if (i != MAX_QUESTS_NUM)
			{
				// No saved slot at all means a first start: the three start quests from config
				// fill slots 0 to 2, and their full constructors persist type and params so that
				// the next load takes the branch above.
				if (i == 0)
				{
					QuestsRewardsConfig questsConfig = ConfigLoader.GetQuestsConfig();
					for (int j = 0; j < MAX_QUESTS_NUM; j++)
					{
						QuestEventType type;
						UniversalStartQuestParams questParams;
						if (j == 0)
						{
							type = questsConfig.startQuest1Type;
							questParams = questsConfig.startQuest1;
						}
						else if (j == 1)
						{
							type = questsConfig.startQuest2Type;
							questParams = questsConfig.startQuest2;
						}
						else
						{
							type = questsConfig.startQuest3Type;
							questParams = questsConfig.startQuest3;
						}

						switch (type)
						{
							case QuestEventType.MATCH_KNIGHTS:
								activeQuests[j] = new MatchKnightsQuest(j, questParams.completeValue, questParams.requiredColor, questParams.rewardNum);
								break;
							case QuestEventType.CREATE_KNIGHTS:
								activeQuests[j] = new CreateKnightsQuest(j, questParams.completeValue, questParams.requiredLevel, questParams.requiredColor, questParams.rewardNum);
								break;
							case QuestEventType.DESTROY_ENEMIE:
								activeQuests[j] = new DestroyEnemiesQuest(j, questParams.completeValue, questParams.rewardNum);
								break;
							case QuestEventType.START_ATTACK:
								activeQuests[j] = new StartAttackQuest(j, questParams.completeValue, questParams.rewardNum);
								break;
							case QuestEventType.LEVEL_PASS:
								activeQuests[j] = new PassLevelQuest(j, questParams.completeValue, questParams.rewardNum);
								break;
						}
					}
				}
				else
				{
					// With only some slots saved, the array is cut to that many; for example,
					// saved slots 0 and 1 give an array of length 2.
					Array.Resize(ref activeQuests, i);
				}
			}

			return activeQuests;
		}

		private static QuestBase CreateNewQuest(int questNum)
		{
			QuestParams questParams = null;
			// used_quests holds ids built as a per-list offset plus the entry's position: 0 for
			// match-knights, 100 for create-knights, 200 for destroy, 300 for start-attack and 400
			// for level-pass, so the third create-knights entry is 102.
			int[] usedQuestsIndices = PlayerPrefsElite.GetIntArray("used_quests");

			int bigIndexValueCreateKnights = 100;
			IEnumerable<QuestParams> availableQuests = ConfigLoader.GetQuestsConfig().createKnightsQuests.Where((item, ind) => !usedQuestsIndices.Contains(bigIndexValueCreateKnights + ind));

			int bigIndexValueMatchKnights = 0;
			IEnumerable<QuestParams> availableQuestsTemp = ConfigLoader.GetQuestsConfig().matchKnightsQuests.Where((item, ind) => !usedQuestsIndices.Contains(bigIndexValueMatchKnights + ind));

			// If any active knights quest requires a color, only colorless knights entries remain
			// candidates.
			bool colorQuestActive = activeQuests.Any(item =>
			{
				bool hasColorActive = false;
				if (item is CreateKnightsQuest)
				{
					hasColorActive = ((CreateKnightsQuest)item).RequiredColor != PlayerUnitData.Color.NONE;
				}
				else if (item is MatchKnightsQuest)
				{
					hasColorActive = ((MatchKnightsQuest)item).RequiredColor != PlayerUnitData.Color.NONE;
				}
				return hasColorActive;
			});
			if (colorQuestActive)
			{
				availableQuestsTemp = availableQuestsTemp.Where(item => ((MatchKnightsQuestParams)item).requiredColor == PlayerUnitData.Color.NONE);
				availableQuests = availableQuests.Where(item => ((CreateKnightsQuestParams)item).requiredColor == PlayerUnitData.Color.NONE);
			}

			// Each active create-knights quest removes candidates with its level and, unless a
			// color quest is active, also those with its color; when no color quest is active,
			// each active match-knights quest removes candidates of its own color.
			foreach (QuestBase activeQuest in activeQuests)
			{
				CreateKnightsQuest ckQuest = activeQuest as CreateKnightsQuest;
				if (ckQuest != null)
				{
					if (colorQuestActive)
					{
						availableQuests = availableQuests.Where(item => ((CreateKnightsQuestParams)item).requiredColor == PlayerUnitData.Color.NONE && ((CreateKnightsQuestParams)item).requiredLevel != ckQuest.RequiredLevel);
					}
					else
					{
						availableQuests = availableQuests.Where(item => ((CreateKnightsQuestParams)item).requiredColor != ckQuest.RequiredColor && ((CreateKnightsQuestParams)item).requiredLevel != ckQuest.RequiredLevel);
					}
				}
				else
				{
					MatchKnightsQuest mkQuest = activeQuest as MatchKnightsQuest;
					if (mkQuest != null)
					{
						if (colorQuestActive)
						{
							availableQuestsTemp = availableQuestsTemp.Where(item => ((MatchKnightsQuestParams)item).requiredColor == PlayerUnitData.Color.NONE);
						}
						else
						{
							availableQuestsTemp = availableQuestsTemp.Where(item => ((MatchKnightsQuestParams)item).requiredColor != mkQuest.RequiredColor);
						}
					}
				}
			}

			// The Where chains are lazy and run only when Count and ElementAt enumerate them
			// below, and each of those calls re-runs every filter.
			IEnumerable<QuestParams> questsConfigs = availableQuests.Cast<QuestParams>().Union(availableQuestsTemp.Cast<QuestParams>());

			// Destroy, level-pass and start-attack entries join the pool only when no active quest
			// has that type.
			bool hasDestroyQuest = Array.Exists(activeQuests, item => item.QuestType == QuestEventType.DESTROY_ENEMIE);
			if (!hasDestroyQuest)
			{
				int bigIndexValueDestroyEnemie = 200;
				questsConfigs = questsConfigs.Union(ConfigLoader.GetQuestsConfig().killEnemiesQuests.Where((item, ind) => !usedQuestsIndices.Contains(bigIndexValueDestroyEnemie + ind)).Cast<QuestParams>());
			}

			bool hasLevelPassQuest = Array.Exists(activeQuests, item => item.QuestType == QuestEventType.LEVEL_PASS);
			if (!hasLevelPassQuest)
			{
				int bigIndexValueLevelPass = 400;
				questsConfigs = questsConfigs.Union(ConfigLoader.GetQuestsConfig().levelPassQuests.Where((item, ind) => !usedQuestsIndices.Contains(bigIndexValueLevelPass + ind)).Cast<QuestParams>());
			}

			bool hasStartAttackQuest = Array.Exists(activeQuests, item => item.QuestType == QuestEventType.START_ATTACK);
			if (!hasStartAttackQuest)
			{
				int bigIndexValueStartAttack = 300;
				questsConfigs = questsConfigs.Union(ConfigLoader.GetQuestsConfig().startAttackQuests.Where((item, ind) => !usedQuestsIndices.Contains(bigIndexValueStartAttack + ind)).Cast<QuestParams>());
			}

			// The slot number fixes the duration: slot 0 draws SHORT entries, slot 1 MEDIUM and
			// slot 2 LONG.
			questsConfigs = questsConfigs.Where(item => item.durationType == GetQuestDurationByNum(questNum));

			UnityEngine.Debug.Log("quests found " + questsConfigs.Count());

			// When nothing is left, the used list is reset and the search runs again. If the
			// used list is already empty, the slot takes any config entry of its duration.
			if (questsConfigs.Count() == 0)
			{
				if (usedQuestsIndices.Length > 0)
				{
					PlayerPrefsElite.SetString("used_quests", string.Empty);
					return CreateNewQuest(questNum);
				}

				QuestsRewardsConfig allConfig = ConfigLoader.GetQuestsConfig();
				questsConfigs = allConfig.matchKnightsQuests.Cast<QuestParams>()
					.Concat(allConfig.createKnightsQuests.Cast<QuestParams>())
					.Concat(allConfig.killEnemiesQuests.Cast<QuestParams>())
					.Concat(allConfig.startAttackQuests.Cast<QuestParams>())
					.Concat(allConfig.levelPassQuests.Cast<QuestParams>())
					.Where(item => item.durationType == GetQuestDurationByNum(questNum));
			}

			// Random.Range with int bounds excludes the upper bound, so each remaining entry has
			// an equal chance of being chosen.
			questParams = questsConfigs.ElementAt(UnityEngine.Random.Range(0, questsConfigs.Count()));
			QuestBase newQuest = null;
			// The recorded id is the event type's numeric value times 100 plus the entry's
			// position in its config list.
			int setIndex = (int)questParams.QuestEventType * 100;
			switch (questParams.QuestEventType)
			{
				case QuestEventType.MATCH_KNIGHTS:
					MatchKnightsQuestParams questParamsM = (MatchKnightsQuestParams)questParams;
					newQuest = new MatchKnightsQuest(questNum, questParamsM.completeValue, questParamsM.requiredColor, questParamsM.rewardNum);
					setIndex += Array.IndexOf(ConfigLoader.GetQuestsConfig().matchKnightsQuests, questParamsM);
					break;
				case QuestEventType.CREATE_KNIGHTS:
					CreateKnightsQuestParams questParamsC = (CreateKnightsQuestParams)questParams;
					newQuest = new CreateKnightsQuest(questNum, questParamsC.completeValue, questParamsC.requiredLevel, questParamsC.requiredColor, questParamsC.rewardNum);
					setIndex += Array.IndexOf(ConfigLoader.GetQuestsConfig().createKnightsQuests, questParamsC);
					break;
				case QuestEventType.DESTROY_ENEMIE:
					newQuest = new DestroyEnemiesQuest(questNum, questParams.completeValue, questParams.rewardNum);
					setIndex += Array.IndexOf(ConfigLoader.GetQuestsConfig().killEnemiesQuests, questParams);
					break;
				case QuestEventType.START_ATTACK:
					newQuest = new StartAttackQuest(questNum, questParams.completeValue, questParams.rewardNum);
					setIndex += Array.IndexOf(ConfigLoader.GetQuestsConfig().startAttackQuests, questParams);
					break;
				case QuestEventType.LEVEL_PASS:
					newQuest = new PassLevelQuest(questNum, questParams.completeValue, questParams.rewardNum);
					setIndex += Array.IndexOf(ConfigLoader.GetQuestsConfig().levelPassQuests, questParams);
					break;
			}

			// The id is appended and saved, so later draws skip this entry until the list is
			// reset.
			Array.Resize(ref usedQuestsIndices, usedQuestsIndices.Length + 1);
			usedQuestsIndices[usedQuestsIndices.Length - 1] = setIndex;
			PlayerPrefsElite.SetIntArray("used_quests", usedQuestsIndices);

			return newQuest;
		}

		private static QuestDuration GetQuestDurationByNum(int questNum)
		{
			switch (questNum)
			{
				case 0:
					return QuestDuration.SHORT;
				case 1:
					return QuestDuration.MEDIUM;
				case 2:
					return QuestDuration.LONG;
				default:
					return QuestDuration.SHORT;
			}
		}
	}
}
