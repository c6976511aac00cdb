/*
 * Plain class with the same quest fields as QuestsRewardsSettings. It holds three start quests,
 * each a params object paired with its event type, and one params array for each quest kind.
 */
using Game.Base.Quests;

namespace Game.Base.Configs
{
    public class QuestsRewardsConfig
    {
        public QuestEventType startQuest1Type;
        public UniversalStartQuestParams startQuest1;
        public QuestEventType startQuest2Type;
        public UniversalStartQuestParams startQuest2;
        public QuestEventType startQuest3Type;
        public UniversalStartQuestParams startQuest3;

        public KillEnemiesQuestParams[] killEnemiesQuests;
        public StartAttackQuestParams[] startAttackQuests;
        public LevelPassQuestParams[] levelPassQuests;
        public CreateKnightsQuestParams[] createKnightsQuests;
        public MatchKnightsQuestParams[] matchKnightsQuests;
    }
}
