/*
 * Contract for skeleton animators that expose their Skeleton and raise three bone-update events,
 * whose handlers receive an ISkeletonAnimation.
 */
namespace Spine.Unity {
	public delegate void UpdateBonesDelegate (ISkeletonAnimation skeletonRenderer);

	public interface ISkeletonAnimation {
		event UpdateBonesDelegate UpdateLocal;
		event UpdateBonesDelegate UpdateWorld;
		event UpdateBonesDelegate UpdateComplete;
		void LateUpdate ();
		Skeleton Skeleton { get; }
	}
}
