/*
 * Unity asset for quest rewards, plus the serializable params classes it holds. QuestParams
 * carries the duration, reward amount and completion value. Each subclass fixes its QuestEventType
 * through an overridden property, so the type comes from the class and is not stored as data. The
 * start quests use UniversalStartQuestParams, whose own type reports UNKNOWN. For that reason each
 * start quest sits beside a starQuestNType field that holds its event type.
 */
using Game.Base.Quests;
using Game.Base.Units;
using System;
using UnityEngine;

namespace Game.Base.Configs
{
    public class QuestsRewardsSettings : ScriptableObject
    {
        public QuestEventType starQuest1Type;
        public UniversalStartQuestParams startQuest1;
        public QuestEventType starQuest2Type;
        public UniversalStartQuestParams startQuest2;
        public QuestEventType starQuest3Type;
        public UniversalStartQuestParams startQuest3;

        public KillEnemiesQuestParams[] killEnemiesQuests;
        public StartAttackQuestParams[] startAttackQuests;
        public 

            LevelPassQuestParams[] levelPassQuests;
        public CreateKnightsQuestParams[] createKnightsQuests;
        public MatchKnightsQuestParams[] matchKnightsQuests;
    }

    [Serializable]
    public class CreateKnightsQuestParams : QuestParams
    {
        public PlayerUnitData.Color requiredColor;
        public int requiredLevel = -1;

        public override QuestEventType QuestEventType => QuestEventType.CREATE_KNIGHTS;
    }

    [Serializable]
    public class MatchKnightsQuestParams : QuestParams
    {
        public PlayerUnitData.Color requiredColor;

        public override QuestEventType QuestEventType => QuestEventType.MATCH_KNIGHTS;
    }

    [Serializable]
    public class KillEnemiesQuestParams : QuestParams
    {
        public override QuestEventType QuestEventType => QuestEventType.DESTROY_ENEMIE;
    }

    [Serializable]
    public class LevelPassQuestParams : QuestParams
    {
        public override QuestEventType QuestEventType => QuestEventType.LEVEL_PASS;
    }

    [Serializable]
    public class StartAttackQuestParams : QuestParams
    {
        public override QuestEventType QuestEventType => QuestEventType.START_ATTACK;
    }

    /// <summary>
    /// Subclasses must supply QuestEventType. It is a computed property rather than a field, so the
    /// serializer never stores it.
    /// </summary>
    [Serializable]
    public abstract class QuestParams
    {
        public QuestDuration durationType;
        public int rewardNum;
        public int completeValue;
        public abstract QuestEventType QuestEventType { get; }
    }

    [Serializable]
    public class UniversalStartQuestParams : QuestParams
    {
        public PlayerUnitData.Color requiredColor;
        /// <summary>
        /// Starts at -1 unless the asset sets a level, the same default as in
        /// CreateKnightsQuestParams.
        /// </summary>
        public int requiredLevel = -1;

        public override QuestEventType QuestEventType { get { return QuestEventType.UNKNOWN; } }
    }
}
