/*
 * Builds the visual for a description icon as children of this object from one DescriptionParams
 * entry: a tk2d sprite, an instantiated prefab, or a looping Spine animation, each placed at the
 * entry's local position. SetLayer then moves all descendants onto one render layer.
 */
using System;
using UnityEngine;
using Spine;
using Spine.Unity;
using Game.Base.Confgis;


namespace Game.Behaviour
{
	public class DescriptionIcon : MonoBehaviour
	{
		private SkeletonAnimation skeleton;
		private tk2dSprite sprite;

		public void Initialize (DescriptionParams description)
		{
			// A missing asset for the chosen type, or an unlisted type, adds nothing, and each
			// call adds a new child without removing earlier ones.
			switch (description.descriptionType) {
				case DescriptionParams.DescriptionType.SPRITE:
					if (description.spriteCollection != null) {
						var g = new GameObject ();
						g.transform.parent = transform;
						g.transform.localPosition = description.localPosition;
	                	var spriteComponent = g.AddComponent<tk2dSprite> ();
	                	spriteComponent.SetSprite (description.spriteCollection, description.spriteName);
					}
					break;
				case DescriptionParams.DescriptionType.PREFAB:
					if (description.Prefab != null) {
						var prefab = UnityEngine.Object.Instantiate (description.Prefab) as GameObject;
						prefab.transform.parent = transform;
						prefab.transform.localPosition = description.localPosition;
					}
					break;
				case DescriptionParams.DescriptionType.SKELETON:
					if (description.skeleton != null) {
						var g = new GameObject ();
						g.transform.parent = transform;
						g.transform.localPosition = description.localPosition;
	                	skeleton = g.AddComponent<SkeletonAnimation> ();
	                	// The data asset and skin must be set before Initialize(true) builds the
	                	// skeleton, and the animation state exists only after that call.
	                	skeleton.skeletonDataAsset = description.skeleton;
	                	skeleton.initialSkinName = description.skinName;
	                	skeleton.Initialize (true);
	                	skeleton.state.SetAnimation(0, description.animationName, true);
					}
					break;
            }
		}

		public void SetLayer (int layerNum)
		{
			SetLayerRecursively (transform, layerNum);
		}

		/// <summary>
		/// Walks depth-first through every descendant but never changes the layer of the starting
		/// transform, so this object keeps its own layer.
		/// </summary>
		void SetLayerRecursively(Transform transform, int layerNum)
	    {
			for (int i = 0; i < transform.childCount; i++)
			{
	        	transform.GetChild(i).gameObject.layer = layerNum;
	            if (transform.GetChild(i).childCount > 0)
	            {
	            	SetLayerRecursively(transform.GetChild(i), layerNum);
	            }
	        }
	    }
	}
}
