/*
 * Contract for objects that are advanced through one parameterless Update call.
 */
namespace Spine
{
	public interface IUpdatable
	{
		void Update();
	}
}
