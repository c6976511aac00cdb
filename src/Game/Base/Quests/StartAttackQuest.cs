/*
 * A quest that counts START_ATTACK events. Each such event raises its required value by one
 * through the base class, and other event types are ignored. The long constructor also writes the
 * quest parameters, while the short one only passes the type and quest number to the base.
 */
using System.Collections.Generic;
using SmartLocalization;

namespace Game.Base.Quests
{
    public class StartAttackQuest : QuestBase
    {
        public StartAttackQuest(int questNum, 
                                int requiredNum,
                                int rewardNum) :
            base(QuestEventType.START_ATTACK, questNum, requiredNum, rewardNum)
        {
            WriteQuestParams();
        }

        public StartAttackQuest(int questNum) :
            base(QuestEventType.START_ATTACK, questNum)
        {    
        }

        public override bool TryUpdateQuestEvent(QuestEventType eventType, Dictionary<QuestEventParam, object> 
            eventParams = null)
        {
            // This stays false on every path, so callers learn nothing from the result; progress
            // is recorded only through UpdateQuestRequiredValue.
            bool changedStatus = false;
            if (eventType == QuestEventType.START_ATTACK)
            {
                UpdateQuestRequiredValue(1);
            }

            return changedStatus;
        }

        public override string GetQuestText()
        {
            return LanguageManager.Instance.GetTextValue("quest_start_attack");
        }
    }
}
