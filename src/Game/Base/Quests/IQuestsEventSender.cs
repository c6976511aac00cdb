/*
 * Quest observer registry that lists the quest event types it supports and broadcasts events with
 * optional parameters.
 */
using System.Collections.Generic;

namespace Game.Base.Quests
{
	public interface IQuestsEventSender : IEventSender<IQuestsObserver>
	{
		QuestEventType[] QuestEventTypes();

		void NotifyObservers(QuestEventType eventType, Dictionary<QuestEventParam, object> eventParams = null);
	}
}
