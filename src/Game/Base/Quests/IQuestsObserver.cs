/*
 * Quest event receiver; parameters are keyed by QuestEventParam and may be null.
 */
using System.Collections.Generic;

namespace Game.Base.Quests
{
	public interface IQuestsObserver : IGameObserver
	{
		void OnNotify(QuestEventType eventType, Dictionary<QuestEventParam, object> eventParams = null);
	}
}
