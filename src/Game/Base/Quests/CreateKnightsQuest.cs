/*
 * Defines a quest whose progress grows by the knight count of each knight-creation event whose
 * color and level match its requirements. Color NONE and level -1 act as wildcards. A new quest
 * gets its level and color through the full constructor, which then persists them. A reloaded
 * quest is built from its slot number and gets them later from AssignParams, through
 * ParseStartParams. GetQuestParams and AssignParams agree on one order, level then color ahead of
 * the base fields, so the saved string reads back field for field.
 */
using SmartLocalization;
using System;
using System.Collections.Generic;
using Game.Base.Units;

namespace Game.Base.Quests
{	
	public class CreateKnightsQuest : QuestBase
	{
		private PlayerUnitData.Color requiredColor;
		private int requiredLevel;

		public CreateKnightsQuest(int questNum, int requiredNum, int requiredKnightLevel, PlayerUnitData.Color requiredKnightColor, int rewardNum)
			: base(QuestEventType.CREATE_KNIGHTS, questNum, requiredNum, rewardNum)
		{
			requiredLevel = requiredKnightLevel;
			requiredColor = requiredKnightColor;

			// Called only after both fields are set, because GetQuestParams reads them to build
			// the saved string.
			WriteQuestParams();
		}

		public CreateKnightsQuest(int questNum) : base(QuestEventType.CREATE_KNIGHTS, questNum)
		{

		}

		public PlayerUnitData.Color RequiredColor
		{
			get { return requiredColor; }
		}

		public int RequiredLevel
		{
			get { return requiredLevel; }
		}

		public override bool TryUpdateQuestEvent(QuestEventType eventType, Dictionary<QuestEventParam, object> eventParams = null)
		{
			bool acceptedEvent = false;
			if (eventType == QuestEventType.CREATE_KNIGHTS)
			{
				PlayerUnitData.Color knightColor = TryGetParamValue<PlayerUnitData.Color>(QuestEventParam.KNIGHTS_COLOR, eventParams);
				// For example, with requiredColor NONE and requiredLevel 2, an event carrying
				// level 2 and num 3 raises progress by 3, while an event with level 1 leaves
				// progress untouched and returns false.
				if (requiredColor == PlayerUnitData.Color.NONE || knightColor == requiredColor)
				{
					int knightLevel = TryGetParamValue<int>(QuestEventParam.KNIGHTS_LEVEL, eventParams);
					if (requiredLevel == -1 || knightLevel == requiredLevel)
					{
						int knightNum = TryGetParamValue<int>(QuestEventParam.KNIGHTS_NUM, eventParams);
						UpdateQuestRequiredValue(knightNum);
						acceptedEvent = true;
					}
				}
			}

			return acceptedEvent;
		}

		public override string GetQuestText()
		{
			string text;
			if (requiredColor == PlayerUnitData.Color.NONE)
			{
				string level = LanguageManager.Instance.GetTextValue(string.Format("quests_knights_level_{0}", requiredLevel));
				text = string.Format(LanguageManager.Instance.GetTextValue("quest_create_knights_level"), level);
			}
			else
			{
				string level = LanguageManager.Instance.GetTextValue(string.Format("quests_knights_level_{0}", requiredLevel));
				text = LanguageManager.Instance.GetTextValue("quest_create_knights_level_color");
				switch (requiredColor)
				{
					case PlayerUnitData.Color.BLUE:
						text = string.Format(text, LanguageManager.Instance.GetTextValue("quests_knights_color_blue"), level);
						break;
					case PlayerUnitData.Color.RED:
						text = string.Format(text, LanguageManager.Instance.GetTextValue("quests_knights_color_red"), level);
						break;
					case PlayerUnitData.Color.GREEN:
						text = string.Format(text, LanguageManager.Instance.GetTextValue("quests_knights_color_green"), level);
						break;
					case PlayerUnitData.Color.YELLOW:
						text = string.Format(text, LanguageManager.Instance.GetTextValue("quests_knights_color_yellow"), level);
						break;
					case PlayerUnitData.Color.PURPLE:
						text = string.Format(text, LanguageManager.Instance.GetTextValue("quests_knights_color_purple"), level);
						break;
				}
			}

			return text;
		}

		protected override void AssignParams(List<string> paramsArray)
		{
			try
			{
				// Level is the first token; if it is missing or not a number, the error is logged
				// and the quest falls back to level 1.
				requiredLevel = int.Parse(paramsArray[0]);
			}
			catch (Exception)
			{
				UnityEngine.Debug.LogError("cannot parse quest MatchKnights required level");
				requiredLevel = 1;
			}

			if (paramsArray.Count > 0)
			{
				paramsArray.RemoveAt(0);
			}

			try
			{
				// Once the level token is removed, the color sits at index 0 and must be an enum
				// member name, as ToString writes it in WriteQuestParams. On failure requiredColor
				// keeps its current value.
				requiredColor = (PlayerUnitData.Color)Enum.Parse(typeof(PlayerUnitData.Color), paramsArray[0]);
			}
			catch (Exception)
			{
				UnityEngine.Debug.LogError("cannot parse quest MatchKnights required color");
			}

			if (paramsArray.Count > 0)
			{
				paramsArray.RemoveAt(0);
			}

			base.AssignParams(paramsArray);
		}

		protected override List<object> GetQuestParams()
		{
			List<object> args = base.GetQuestParams();
			// Inserting color and then level at index 0 yields level, color, required count,
			// reward; for level 2, RED, 5 and 50 the stored string is 2_RED_5_50.
			args.Insert(0, requiredColor);
			args.Insert(0, requiredLevel);

			return args;
		}
	}
}
