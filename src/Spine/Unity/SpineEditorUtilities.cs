/*
 * Skeleton component contracts: access to the data asset and skeleton, access to the animation
 * state, and three bone-update events alongside a LateUpdate method.
 */
using UnityEngine;


namespace Spine.Unity
{
	/// <summary>
	/// Handlers receive an ISkeletonAnimation argument, so a single handler can serve several
	/// components.
	/// </summary>
	public delegate void UpdateBonesDelegate(ISkeletonAnimation animatedSkeletonComponent);

	public interface ISkeletonComponent
	{
		SkeletonDataAsset SkeletonDataAsset { get; }
		Skeleton Skeleton { get; }
	}

	public interface ISkeletonAnimation
	{
		event UpdateBonesDelegate UpdateLocal;
		event UpdateBonesDelegate UpdateWorld;
		event UpdateBonesDelegate UpdateComplete;
		void LateUpdate();
		Skeleton Skeleton { get; }
	}

	public interface IAnimationStateComponent
	{
		Spine.AnimationState AnimationState { get; }
	}
}
