// Stand-in for the Spine Unity runtime (Spine.Unity): SkeletonDataAsset, SkeletonRenderer, SkeletonAnimation and
// SkeletonAnimator as plain components. Initialize builds the skeleton (and for SkeletonAnimation a new
// AnimationState, starting AnimationName if set); SkeletonAnimation's Update advances the state by
// Time.deltaTime * timeScale each frame.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        SkeletonData skeletonData;

        /// <summary>
        /// Reads no skeleton file and ignores quiet: every call gives the same empty SkeletonData.
        /// </summary>
        public SkeletonData GetSkeletonData(bool quiet) => skeletonData ?? (skeletonData = new SkeletonData());
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        public bool forbidMaterialUpdate;
        public bool frustumCulling;
        public bool valid;
        public Skeleton skeleton;

        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public virtual void Awake() => Initialize(false);

        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            // Without an asset, a skeleton is still built and valid is set; Spine's returns with
            // valid left false.
            skeleton = new Skeleton(skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData());
            valid = true;
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public AnimationState state;
        public float timeScale = 1f;
        public bool loop;
        [SerializeField] string _animationName;

        public AnimationState AnimationState => state;

        public string AnimationName
        {
            get
            {
                if (!valid) return _animationName;
                TrackEntry entry = state.GetCurrent(0);
                return entry == null ? null : entry.animation.name;
            }
            set
            {
                _animationName = value;
                if (!valid) return;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            base.Initialize(overwrite);
            state = new AnimationState(new AnimationStateData(skeleton.Data));
            if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
        }

        public virtual void Update() => Update(Time.deltaTime);

        public void Update(float deltaTime)
        {
            if (!valid) return;
            // Only advances the state; Spine also applies it to the skeleton.
            state.Update(deltaTime * timeScale);
        }
    }

    public class SkeletonAnimator : SkeletonRenderer
    {
    }
}
