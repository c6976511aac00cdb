/*
 * Holds the process-wide analytics and quest observers, and hooks them up to the event senders
 * that are passed in.
 */
using Game.Base.Configs;
using Game.Base.Quests;

namespace Game.Analytics
{
	public static class ObserversRegisterer
	{
		static AnalyticsEventsObserver analyticsEventObserver;
		static AnalyticsParamsObserver analyticsParamsObserver;
		static QuestEventsObserver questEventsObserver;

		static ObserversRegisterer ()
		{
			analyticsEventObserver = new AnalyticsEventsObserver ();
			analyticsParamsObserver = new AnalyticsParamsObserver ();
		}

		/// <summary>
		/// Left empty on purpose: calling it runs the static constructor, which creates the
		/// analytics observers at a point the caller chooses.
		/// </summary>
		public static void Init ()
		{
		}

		public static void RegisterAnalyticsEventSenders (IAnalyticsEventSender sender)
		{
			sender.RegisterEventsObserver (analyticsParamsObserver);
			sender.RegisterEventsObserver (analyticsEventObserver);
		}

		/// <summary>
		/// Quest tracking starts only at available level 7 or above. The observer is created on
		/// first use and added to the sender once, if any of the sender's quest event types is
		/// active.
		/// </summary>
		public static void RegisterQuestsEventSenders (IQuestsEventSender sender)
		{
			if (PlayerParams.AvailableLevelNum >= 7)
			{
				if (questEventsObserver == null)
				{
					questEventsObserver = new QuestEventsObserver ();
				}

				for (int i = 0; i < sender.QuestEventTypes ().Length; i++)
				{
					QuestEventType questType = sender.QuestEventTypes ()[i];
					if (questEventsObserver.QuestActive (questType))
					{
						sender.RegisterEventsObserver (questEventsObserver);
						break;
					}
				}
			}
		}

	}
}
