/*
 * Base behaviour for battle units that play attack, idle and death animations through an Animator,
 * a Spine skeleton or both, and that switch their renderers between a regular and a night
 * material. Awake records the regular material, and the night material is derived from it later,
 * so SetNight relies on Awake having run first. Attack raises a flag that only EndAttack clears.
 * PlayDeath either hides the unit at once or waits for the skeleton to finish its death animation.
 * Subclasses supply liveness, color, damage handling and the attack value used by
 * GetDescriptionParams.
 */
using Game.Base;
using Game.Base.Confgis;
using Game.Base.Units;
using Spine;
using Spine.Unity;
using System.Collections;
using UnityEngine;

namespace Game.Behaviour
{
    public abstract class Unit : MonoBehaviour
    {
        public const float DAMAGE_INTERVAL = 0.5f;

        [SerializeField]
        private Rect tutorialFixRect;

        [SerializeField]
        protected string attackAnimationName = "attack";

        [SerializeField]
        protected string deathAnimationName = "death";

        [SerializeField]
        protected string idleAnimationName = "idle";

        [SerializeField]
        protected string winAnimationName = "win";

        [SerializeField]
        protected tk2dSprite spriteImage;

        [SerializeField]
        protected tk2dTextMesh attackText;

        [SerializeField]
        protected tk2dSprite attackValueSprite;

        [SerializeField]
        protected SkeletonAnimation animationComponent;

        [SerializeField]
        protected GameObject imageParent;

        [SerializeField]
        protected Animator animator;

        [SerializeField]
        protected float translateOnDeath = 50.0f;

        [SerializeField]
        private AudioManager.SoundEvent attackSoundEvent;

        /// <summary>
        /// Holds the material state last applied by SetNight, which returns early when asked for
        /// the state it already holds; SetupNightAtStart clears it to force the state to be applied
        /// again.
        /// </summary>
        protected bool nightTextureActive = false;
        protected MeshRenderer[] skeletonRenderers;

        private bool attackActive;
        private Material regularMaterial, nightMaterial;

        protected abstract string UnitNameKey
        {
            get;
        }

        protected abstract string DescriptionKey
        {
            get;
        }

        public bool AttackActive
        {
            get
            {
                return this.attackActive;
            }
        }

        public virtual Rect TutorialFixRect
        {
            get
            {
                return this.tutorialFixRect;
            }
        }

        /// <summary>
        /// Built from the regular material on first read and cached, so it needs Awake to have set
        /// regularMaterial before any night switch.
        /// </summary>
        protected Material NightMaterial
        {
            get
            {
                if (nightMaterial == null)
                {
                    nightMaterial = RuntimeMaterials.GetNightMaterial(regularMaterial);
                }
                return nightMaterial;
            }
        }

        protected Material RegularMaterial
        {
            get
            {
                return regularMaterial;
            }
        }

        public bool TutorialNeeded
        {
            get;
            protected set;
        }

        protected virtual AudioManager.SoundEvent AttackSoundEvent
        {
            get
            {
                return attackSoundEvent;
            }
        }

        public abstract bool IsAlive();

        public abstract PlayerUnitData.Color Color();

        public abstract void TakeDamage(int value);

        public abstract int GetAttackValue();

        protected virtual void Awake()
        {
            if (animator == null)
            {
                this.animator = this.GetComponent<Animator>();
            }

            // Takes the shared material of the first MeshRenderer found under imageParent,
            // inactive children included; imageParent must have at least one.
            regularMaterial = imageParent.GetComponentInChildren<MeshRenderer>(true).sharedMaterial;
                
            if (animationComponent != null)
            {                
                animationComponent.frustumCulling = true;
            }
        }

        void Start()
        {
            if (animationComponent != null)
            {
                // Advances the skeleton by a random 0 to 1 seconds, so units that start together
                // do not animate in step.
                animationComponent.Update(UnityEngine.Random.Range(0.0f, 1.0f));
            }
        }

        public virtual void SetNight(bool enabled)
        {
            if (nightTextureActive == enabled)
            {
                return;
            }

            // Collected again on every state change, so renderers added under imageParent since
            // the last call also receive the material.
            skeletonRenderers = imageParent.GetComponentsInChildren<MeshRenderer>(true);
            if (enabled)
            {
                SetNightMaterial();
            }
            else
            {
                SetRegularMaterial();
            }
            nightTextureActive = enabled;
        }

        private void SetRegularMaterial()
        {
            if (skeletonRenderers == null)
            {
                skeletonRenderers = imageParent.GetComponentsInChildren<MeshRenderer>(true);
            }

            for (int i = 0; i < skeletonRenderers.Length; i++)
            {
                skeletonRenderers[i].sharedMaterial = RegularMaterial;
            }

            if (animationComponent != null)
            {
                // Cleared once the regular material is back, and set to true again by
                // SetNightMaterial while the night material is in place.
                animationComponent.forbidMaterialUpdate = false;
            }
        }

        private void SetNightMaterial()
        {
            if (skeletonRenderers == null)
            {
                skeletonRenderers = imageParent.GetComponentsInChildren<MeshRenderer>(true);
            }

            for (int i = 0; i < skeletonRenderers.Length; i++)
            {
                skeletonRenderers[i].sharedMaterial = NightMaterial;
            }

            if (animationComponent != null)
            {
                animationComponent.forbidMaterialUpdate = true;
            }
        }

        public virtual void Attack()
        {
            // Stays true after the animation ends until EndAttack is called.
            this.attackActive = true;
            if (this.animator != null)
            {
                this.animator.SetTrigger("attack");
            }

            if (animationComponent != null)
            {
                // Replaces whatever plays on track 0 with a single run of the attack animation; it
                // is not returned to idle here, which takes SetIdle.
                animationComponent.state.SetAnimation(0, this.attackAnimationName, false);
                animationComponent.state.GetCurrent(0).loop = false;
            }
            AudioManager.Instance.Notify(this.AttackSoundEvent, true, false);
        }

        public virtual void Destroy()
        {
            // Only deactivates the game object, so the unit can still be reactivated later.
            this.gameObject.SetActive(false);
        }

        public virtual void KillInstantly()
        { }

        public void EndAttack()
        {
            this.attackActive = false;
        }

        public virtual DescriptionParams GetDescriptionParams()
        {
            DescriptionParams descriptionParams;

            descriptionParams = new DescriptionParams();
            // A sprite wins when both a sprite and a skeleton are set; with neither, only the
            // keys, attack value and attack icon are filled in.
            if (spriteImage)
            {
                descriptionParams.descriptionType = DescriptionParams.DescriptionType.SPRITE;
                descriptionParams.spriteCollection = spriteImage.Collection;
                descriptionParams.spriteName = spriteImage.CurrentSprite.name;
                descriptionParams.localPosition = spriteImage.transform.localPosition;
            }
            else if (animationComponent)
            {
                descriptionParams.descriptionType = DescriptionParams.DescriptionType.SKELETON;
                descriptionParams.skeleton = animationComponent.SkeletonDataAsset;
                descriptionParams.skinName = animationComponent.initialSkinName;
                descriptionParams.animationName = idleAnimationName;
                descriptionParams.localPosition = animationComponent.transform.localPosition;
            }
            descriptionParams.descriptionNameKey = UnitNameKey;
            descriptionParams.descriptionKey = DescriptionKey;
            descriptionParams.attackValue = this.GetAttackValue();
            if (attackValueSprite != null)
            {
                descriptionParams.healthIconSpriteCollection = attackValueSprite.Collection;
                descriptionParams.attackImageSpriteId = attackValueSprite.spriteId;
                descriptionParams.attackImagePosition = this.attackValueSprite.transform.localPosition;
            }
            return descriptionParams;
        }

        public void SetIdle()
        {
            if (animationComponent != null)
            {
                animationComponent.state.SetAnimation(0, idleAnimationName, true);
            }
        }

        protected virtual void PlayDeath()
        {
            // Moves the unit along z before dying; with the default of 50 the first death shifts
            // it by 50.
            transform.Translate(0, 0, translateOnDeath);
            if (animationComponent != null)
            {
                animationComponent.frustumCulling = false;
                animationComponent.state.SetAnimation(0, deathAnimationName, false);
                // The handler fires on the first Complete event of the state after this point,
                // from any track, and then detaches itself.
                animationComponent.state.Complete += DeathAnimationComplete;
                // Each skeleton death lowers the offset, so a second PlayDeath on the same unit
                // moves it by 49.9 instead of 50.
                translateOnDeath -= 0.1f;
            }
            else
            {
                this.Destroy();
            }
        }

        /// <summary>
        /// Calls the parameterless virtual Destroy, so subclasses that override it also run here;
        /// the event arguments are ignored.
        /// </summary>
        private void DeathAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            animationComponent.state.Complete -= DeathAnimationComplete;
            Destroy();
        }

        /// <summary>
        /// Waits for the end of the frame, then clears the flag and passes the saved value to
        /// SetNight; if the value was true, the early return is skipped and the night materials are
        /// applied even though the flag already said night.
        /// </summary>
        private IEnumerator SetupNightAtStart()
        {
            yield return new WaitForEndOfFrame();
            var tmp = nightTextureActive;
            nightTextureActive = false;
            SetNight(tmp);
        }
    }
}
