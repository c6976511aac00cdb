/*
 * An enemy wall drawn as a sprite that switches to more damaged sprites as its attack value falls.
 * On death it swaps in a separate Spine destroy animation. SetIncomingDamage looks ahead for a hit
 * that would bring the value to zero or below. In that case it sets playDestroySound, and
 * AttackSoundEvent then returns the destroy sound instead of the base sound.
 */
using UnityEngine;
using Game.Base;
using SmartLocalization;
using Game.Base.Units;
using static Game.Base.AudioManager;
using Spine.Unity;

namespace Game.Behaviour
{
    public class WallUnit : EnemyUnit
    {
        [SerializeField]
        private SkeletonAnimation destroyAnimation;

        [SerializeField]
        private SoundEvent destroySoundEvent;

        private const string DAMAGED_SPRITE = "02block";
        private const string DAMAGED_SPRITE_LEVEL2 = "03block";
        /// <summary>
        /// Each flag makes its sprite swap happen only once. Reaching level 2 also blocks any later
        /// level-1 swap.
        /// </summary>
        private bool damagedSpriteLevel1 = false;
        private bool damagedSpriteLevel2 = false;

        private bool  playDestroySound = false;
        protected override string UnitNameKey { get { return Settings.GetWallUnitSettings().unitNameKey; } }

        protected override string DescriptionKey { get { return Settings.GetWallUnitSettings().unitDescriptionKey; } }

        protected override SoundEvent AttackSoundEvent {
            get {
                if (playDestroySound)
                    return destroySoundEvent;
                
                return base.AttackSoundEvent;
            }
        }

        public override void TakeDamage(int value)
        {
            base.TakeDamage(value);
            // The attack value serves as remaining strength, and integer division is used. With a
            // setting of 9, level 2 triggers at 3 or less and level 1 at 6 or less (9/3*2). Level
            // 2 is checked first, so one big hit from above 6 down to 3 skips level 1 entirely.
            if (!damagedSpriteLevel2 &&  GetAttackValue() <= Settings.GetWallUnitSettings().attackValue / 3)
            {
                spriteImage.SetSprite(DAMAGED_SPRITE_LEVEL2);
                damagedSpriteLevel2 = true;
                // The flag is reset and SetNight(true) is called again, so the night setting is
                // reapplied after the sprite change.
                if (nightTextureActive)
                {
                    nightTextureActive = false;
                    SetNight(true);
                }
                
            } else if (!damagedSpriteLevel1 && !damagedSpriteLevel2 && GetAttackValue() <= Settings.GetWallUnitSettings().attackValue / 3 * 2)
            {
                spriteImage.SetSprite(DAMAGED_SPRITE);
                damagedSpriteLevel1 = true;
                if (nightTextureActive)
                {
                    nightTextureActive = false;
                    SetNight(true);
                }
            }
        }

        public override void SetIncomingDamage(int damage, PlayerUnitData.Color attackerColor)
        {
            // Only the flag is set here; the base method is not called. The flag stays on once
            // set.
            if (GetAttackValue() - damage <= 0)
            {
                playDestroySound = true;
            }
        }

        protected override void PlayDeath()
        {
            // The death animation runs on the destroy skeleton, not the sprite. animationComponent
            // is pointed at it before base.PlayDeath is called. In night mode its material is
            // swapped for the night variant first.
            animationComponent = destroyAnimation;
            spriteImage.gameObject.SetActive(false);
            animationComponent.gameObject.SetActive(true);
            if (nightTextureActive)
            {
                MeshRenderer mr = destroyAnimation.GetComponent<MeshRenderer>();
                mr.sharedMaterial = RuntimeMaterials.GetNightMaterial(mr.sharedMaterial);
                destroyAnimation.forbidMaterialUpdate = true;
            }
            base.PlayDeath();
        }
    }
}
