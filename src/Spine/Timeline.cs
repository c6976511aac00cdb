/*
 * Contract to apply a skeleton change between two times, collecting events into a list and taking
 * an alpha value.
 */
namespace Spine
{
	public interface Timeline
	{
		void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha);
	}
}
