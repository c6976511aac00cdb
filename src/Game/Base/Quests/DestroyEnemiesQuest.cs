/*
 * Defines a quest that counts destroyed enemies: every DESTROY_ENEMIE event adds exactly 1 to
 * progress whatever parameters it carries, and other event types are refused. The full constructor
 * persists the quest at once, while the slot-number constructor reloads saved progress.
 */
using SmartLocalization;
using System.Collections.Generic;

namespace Game.Base.Quests
{
	public class DestroyEnemiesQuest : QuestBase
	{
		public DestroyEnemiesQuest(int questNum, int requiredNum, int rewardNum) : base(QuestEventType.DESTROY_ENEMIE, questNum, requiredNum, rewardNum)
		{
			WriteQuestParams();
		}

		public DestroyEnemiesQuest(int questNum) : base(QuestEventType.DESTROY_ENEMIE, questNum)
		{

		}

		public override bool TryUpdateQuestEvent(QuestEventType eventType, Dictionary<QuestEventParam, object> eventParams = null)
		{
			bool acceptedEvent = false;
			if (eventType == QuestEventType.DESTROY_ENEMIE)
			{
				UpdateQuestRequiredValue(1);
				acceptedEvent = true;
			}

			return acceptedEvent;
		}

		public override string GetQuestText()
		{
			return LanguageManager.Instance.GetTextValue("quest_destroy_enemies");
		}
	}
}
