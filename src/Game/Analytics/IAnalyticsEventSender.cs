/*
 * Generic observer registration plus a broadcast of one analytics event with optional parameters.
 */
using System.Collections.Generic;
using Game.Base;

namespace Game.Analytics
{
	public interface IAnalyticsEventSender : IEventSender<IAnalyticsObserver>
	{
		void NotifyObservers(AnalyticsEvent eventType, Dictionary<AnalyticsEventParam, object> eventParams = null);
	}
}
