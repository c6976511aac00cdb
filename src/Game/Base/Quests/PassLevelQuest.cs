/*
 * Defines a quest that counts passed levels: every LEVEL_PASS event adds 1 to progress regardless
 * of its parameters, and other events are refused. It has no fields of its own, so its saved
 * string holds only the base count and reward.
 */
using System.Collections.Generic;

namespace Game.Base.Quests
{
	public class PassLevelQuest : QuestBase
	{
		public PassLevelQuest(int questNum, int requiredNum, int rewardNum) : base(QuestEventType.LEVEL_PASS, questNum, requiredNum, rewardNum)
		{
			WriteQuestParams();
		}

		public PassLevelQuest(int questNum) : base(QuestEventType.LEVEL_PASS, questNum)
		{

		}

		public override bool TryUpdateQuestEvent(QuestEventType eventType, Dictionary<QuestEventParam, object> eventParams = null)
		{
			bool acceptedEvent = false;
			if (eventType == QuestEventType.LEVEL_PASS)
			{
				UpdateQuestRequiredValue(1);
				acceptedEvent = true;
			}

			return acceptedEvent;
		}

		public override string GetQuestText()
		{
			return SmartLocalization.LanguageManager.Instance.GetTextValue("quest_pass_level");
		}
	}
}
