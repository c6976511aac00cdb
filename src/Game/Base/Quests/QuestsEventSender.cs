/*
 * Holds a fixed set of quest event types and passes each notified event to every registered quest
 * observer, in the order they were added. The constructor hands the new instance to
 * ObserversRegisterer, so observers can be attached as soon as it exists. RemoveEventsObserver
 * detaches all observers at once.
 */
using System.Collections.Generic;
using Game.Analytics;

namespace Game.Base.Quests
{
    public class QuestsEventSender : IQuestsEventSender
    {
        public QuestsEventSender(QuestEventType[] questTypes)
        {
            this.questTypes = questTypes;
            questObservers = new List<IQuestsObserver>();

            // Called after the list is created, so observers added during registration go into a
            // ready list.
            ObserversRegisterer.RegisterQuestsEventSenders(this);
        }

        public QuestEventType[] QuestEventTypes()
        {
            return this.questTypes;
        }

        public void NotifyObservers(QuestEventType eventType, Dictionary<QuestEventParam, object> eventParams = null)
        {
            for (int i = 0; i < questObservers.Count; ++i)
            {
                // eventParams is passed on unchanged, and it may be null.
                questObservers[i].OnNotify(eventType, eventParams);
            }
        }

        public void RegisterEventsObserver(IQuestsObserver observer)
        {
            if (this.questObservers == null)
            {
                this.questObservers = new List<IQuestsObserver>();
            }

            this.questObservers.Add(observer);
        }

        public void RemoveEventsObserver()
        {
            this.questObservers.Clear();
        }

        private QuestEventType[] questTypes;
        private List<IQuestsObserver> questObservers;
    }
}
