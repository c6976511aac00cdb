/*
 * Defines a quest whose progress grows by the knight count of each match event whose color meets
 * the required color, with NONE accepting any color. Its only own field, the color, is written
 * ahead of the base fields by GetQuestParams and read back first by AssignParams, so the saved
 * string has the form color_required_reward. New quests persist themselves from the full
 * constructor. Reloaded ones take progress from storage in the slot-number constructor and get the
 * color later through ParseStartParams.
 */
using SmartLocalization;
using System;
using System.Collections.Generic;
using Game.Base.Units;

namespace Game.Base.Quests
{
	public class MatchKnightsQuest : QuestBase
	{
		private PlayerUnitData.Color requiredColor;

		public MatchKnightsQuest(int questNum, int requiredNum,  PlayerUnitData.Color requiredKnightColor, int rewardNum)
			: base(QuestEventType.MATCH_KNIGHTS, questNum, requiredNum, rewardNum)
		{
			requiredColor = requiredKnightColor;

			WriteQuestParams();
		}

		public MatchKnightsQuest(int questNum)
			: base(QuestEventType.MATCH_KNIGHTS, questNum)
		{

		}

		public PlayerUnitData.Color RequiredColor
		{
			get { return requiredColor; }
		}

		public override bool TryUpdateQuestEvent(QuestEventType eventType, Dictionary<QuestEventParam, object> eventParams = null)
		{
			bool acceptedEvent = false;
			if (eventType == QuestEventType.MATCH_KNIGHTS)
			{
				PlayerUnitData.Color knightColor = TryGetParamValue<PlayerUnitData.Color>(QuestEventParam.KNIGHTS_COLOR, eventParams);
				if (requiredColor == PlayerUnitData.Color.NONE || knightColor == requiredColor)
				{
					// A missing or mistyped KNIGHTS_NUM yields 0 from TryGetParamValue, so the
					// event is still accepted but adds nothing.
					int knightNum = TryGetParamValue<int>(QuestEventParam.KNIGHTS_NUM, eventParams);
					UpdateQuestRequiredValue(knightNum);
					acceptedEvent = true;
				}
			}

			return acceptedEvent;
		}

		public override string GetQuestText()
		{
			string text;
			// Colorless quests use a text without a placeholder; the colored text takes the
			// localized color name as its only format argument.
			if (requiredColor == PlayerUnitData.Color.NONE)
			{
				text = LanguageManager.Instance.GetTextValue("quest_create_knights_no_color");
			}
			else
			{
				text = LanguageManager.Instance.GetTextValue("quest_create_knights");
				switch (requiredColor)
				{
					case PlayerUnitData.Color.BLUE:
						text = string.Format(text, LanguageManager.Instance.GetTextValue("quests_knights_color_blue"));
						break;
					case PlayerUnitData.Color.RED:
						text = string.Format(text, LanguageManager.Instance.GetTextValue("quests_knights_color_red"));
						break;
					case PlayerUnitData.Color.GREEN:
						text = string.Format(text, LanguageManager.Instance.GetTextValue("quests_knights_color_green"));
						break;
					case PlayerUnitData.Color.YELLOW:
						text = string.Format(text, LanguageManager.Instance.GetTextValue("quests_knights_color_yellow"));
						break;
					case PlayerUnitData.Color.PURPLE:
						text = string.Format(text, LanguageManager.Instance.GetTextValue("quests_knights_color_purple"));
						break;
				}
			}

			return text;
		}

		protected override void AssignParams(List<string> paramsArray)
		{
			try
			{
				// If parsing fails, the color keeps its current value and the token is still
				// dropped below, so the base parser reads the right fields.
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
			args.Insert(0, requiredColor);

			return args;
		}
	}
}
