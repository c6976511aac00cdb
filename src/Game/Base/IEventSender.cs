/*
 * Generic observer registration; removal takes no argument, so the call names no particular
 * observer.
 */
namespace Game.Base
{
	public interface IEventSender<T> where T : IGameObserver
	{
		void RegisterEventsObserver(T observer);
		void RemoveEventsObserver();
	}
}
