/*
 * Boss state queries: whether the boss is alive and whether it will revive.
 */
namespace Game.Base.Units
{
	public interface IBossData
	{
		bool IsAlive();

		bool WillRevive();
	}
}
