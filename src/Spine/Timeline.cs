/*
 * Applies animation to a skeleton from lastTime to time, weighted by alpha, collecting events.
 */
namespace Spine {
	public interface Timeline {
		void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha);
	}
}
