namespace Game.Base
{
	/// <summary>
	/// Marks an observer that an IEventSender can register.
	/// </summary>
	public interface IGameObserver
	{
	}
}
