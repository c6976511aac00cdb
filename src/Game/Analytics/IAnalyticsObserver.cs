/*
 * Receiver side of analytics events; eventParams is null when the caller omits it.
 */
using System.Collections.Generic;
using Game.Base;

namespace Game.Analytics
{
	public interface IAnalyticsObserver : IGameObserver
	{
		void OnNotify(AnalyticsEvent eventType, Dictionary<AnalyticsEventParam, object> eventParams = null);
	}
}
