/*
 * A colored wall enemy that takes damage only from attackers of its own color and shows wear
 * through sprite swaps. Initialize reads the wall color from ColorWallUnitData and picks the
 * matching intact sprite. TakeDamage applies damage and calls TrySwitchSprite, which moves to a
 * first and then a second damaged sprite as the value from GetAttackValue falls to two thirds and
 * then one third of the configured wall value. SetIncomingDamage picks the sound that
 * AttackSoundEvent later reports. PlayDeath replaces the sprite with a Spine destroy animation
 * skinned for the same color.
 */
using Spine.Unity;
using UnityEngine;

using Game.Base.Units;
using static Game.Base.AudioManager;

namespace Game.Behaviour
{
    public class ColorWallUnit : ColorEnemyUnit
    {
        private const string SPRITE_COLOR_RED = "block_04";
        private const string SPRITE_COLOR_GREEN = "block_05";
        private const string SPRITE_COLOR_BLUE = "block_01";
        private const string SPRITE_COLOR_YELLOW = "block_03";
        private const string SPRITE_COLOR_PURPLE = "block_02";

        private const string DAMAGED_SPRITE_BLUE = "02block_01";
        private const string DAMAGED_SPRITE_PURPLE = "02block_02";
        private const string DAMAGED_SPRITE_YELLOW = "02block_03";
        private const string DAMAGED_SPRITE_RED = "02block_04";
        private const string DAMAGED_SPRITE_GREEN = "02block_05";

        private const string DAMAGED_SPRITE_BLUE_LEVEL2 = "03block_01";
        private const string DAMAGED_SPRITE_PURPLE_LEVEL2 = "03block_02";
        private const string DAMAGED_SPRITE_YELLOW_LEVEL2 = "03block_03";
        private const string DAMAGED_SPRITE_RED_LEVEL2 = "03block_04";
        private const string DAMAGED_SPRITE_GREEN_LEVEL2 = "03block_05";

        private const string RED_WALL_DESCRIPTION_KEY = "red_wall_description";
        private const string GREEN_WALL_DESCRIPTION_KEY = "green_wall_description";
        private const string BLUE_WALL_DESCRIPTION_KEY = "blue_wall_description";
        private const string YELLOW_WALL_DESCRIPTION_KEY = "yellow_wall_description";
        private const string PURPLE_WALL_DESCRIPTION_KEY = "purple_wall_description";

        /// <summary>
        /// Spine skeleton shown only at death; PlayDeath makes it the active animationComponent.
        /// </summary>
        [SerializeField]
        private SkeletonAnimation destroyAnimation;

        [SerializeField]
        private SoundEvent takeDamageSoundEvent;

        [SerializeField]
        private SoundEvent ignoreDamageSoundEvent;

        [SerializeField]
        private SoundEvent destroySoundEvent;

        /// <summary>
        /// Chosen in SetIncomingDamage and read through AttackSoundEvent; null until
        /// SetIncomingDamage first runs.
        /// </summary>
        private SoundEvent attackSoundEvent;

        /// <summary>
        /// Set once the first or second damaged sprite has been shown. Neither flag is cleared
        /// anywhere, so each swap happens at most once per unit.
        /// </summary>
        private bool damagedSpriteLevel1;
        private bool damagedSpriteLevel2;

        private const string DESTROY_SKIN_RED = "block red";
        private const string DESTROY_SKIN_GREEN = "block green";
        private const string DESTROY_SKIN_BLUE = "block blue";
        private const string DESTROY_SKIN_YELLOW = "block ellow";
        private const string DESTROY_SKIN_PURPLE = "block purple";

        protected override string UnitNameKey { get { return Settings.GetWallUnitSettings().unitNameKey; } }
        protected override SoundEvent AttackSoundEvent { get { return attackSoundEvent; } }

        /// <summary>
        /// Base setup runs first so unitData is in place. Data of another type is logged and leaves
        /// the sprite as it was, and an unknown color is logged the same way.
        /// </summary>
        public override void Initialize(UnitData unitData)
        {
            base.Initialize(unitData);

            try
            {
                ColorWallUnitData colorWallUnitData = (ColorWallUnitData)unitData;

                switch (colorWallUnitData.wallColor)
                {
                    case PlayerUnitData.Color.BLUE:
                        spriteImage.SetSprite(SPRITE_COLOR_BLUE);
                        break;
                    case PlayerUnitData.Color.GREEN:
                        spriteImage.SetSprite(SPRITE_COLOR_GREEN);
                        break;
                    case PlayerUnitData.Color.RED:
                        spriteImage.SetSprite(SPRITE_COLOR_RED);
                        break;
                    case PlayerUnitData.Color.YELLOW:
                        spriteImage.SetSprite(SPRITE_COLOR_YELLOW);
                        break;
                    case PlayerUnitData.Color.PURPLE:
                        spriteImage.SetSprite(SPRITE_COLOR_PURPLE);
                        break;
                    default:
                        Debug.LogError("wall color not setted up");
                        break;
                }
            }
            catch (System.InvalidCastException)
            {
                Debug.LogError("Wrong data passed to the color wall unit");
            }
        }

        /// <summary>
        /// Damage with no attacker is always applied; the sprite check is skipped once the second
        /// damaged sprite is showing.
        /// </summary>
        public override void TakeDamage(int value)
        {
            base.TakeDamage(value);
            
            if (!damagedSpriteLevel2)
            {
                TrySwitchSprite();
            }
        }

        public override void TakeDamage(int value, PlayerFieldUnitBase attacker)
        {
            // An attacker of another color does nothing, and the hit never reaches the base damage
            // code. After a matching hit, the sprite check runs only while the first damaged
            // sprite has not yet been shown.
            if (((ColorWallUnitData)unitData).wallColor == attacker.Color())
            {
                base.TakeDamage(value, attacker);

                if (!damagedSpriteLevel1)
                {
                    TrySwitchSprite();
                }
            }
        }

        public override void SetIncomingDamage(int damage, PlayerUnitData.Color attackerColor)
        {
            base.SetIncomingDamage(damage, attackerColor);

            // Example: a same-color attacker sending 3 at a wall whose GetAttackValue is 3 leaves
            // 0, so the destroy sound is chosen. With 2 incoming it leaves 1, and
            // SetIncomingDamageColor picks the take-damage sound.
            if (attackerColor == Color() && GetAttackValue() - damage <= 0)
            {
                attackSoundEvent = destroySoundEvent;
            }
            else
            {
                SetIncomingDamageColor(attackerColor);
            }
        }

        protected override void PlayDeath()
        {
            string skinName = null;

            // An unknown color leaves skinName null.
            switch (((ColorWallUnitData)unitData).wallColor)
            {
                case PlayerUnitData.Color.BLUE:
                    skinName = DESTROY_SKIN_BLUE;
                    break;
                case PlayerUnitData.Color.RED:
                    skinName = DESTROY_SKIN_RED;
                    break;
                case PlayerUnitData.Color.GREEN:
                    skinName = DESTROY_SKIN_GREEN;
                    break;
                case PlayerUnitData.Color.YELLOW:
                    skinName = DESTROY_SKIN_YELLOW;
                    break;
                case PlayerUnitData.Color.PURPLE:
                    skinName = DESTROY_SKIN_PURPLE;
                    break;
                default:
                    break;
            }

            // The destroy skeleton replaces the stored animation component, and its skin is set
            // while its object is still inactive. Then the sprite is hidden and the skeleton
            // shown, all before base.PlayDeath runs with the new component.
            animationComponent = destroyAnimation;
            animationComponent.initialSkinName = skinName;

            spriteImage.gameObject.SetActive(false);
            animationComponent.gameObject.SetActive(true);

            // In night mode the destroy skeleton gets the night version of its material;
            // forbidMaterialUpdate keeps the Spine renderer from putting its own material back.
            if (nightTextureActive)
            {
                MeshRenderer meshRenderer = destroyAnimation.GetComponent<MeshRenderer>();
                Material material = meshRenderer.sharedMaterial;
                Material nightMaterial = RuntimeMaterials.GetNightMaterial(material);
                meshRenderer.sharedMaterial = nightMaterial;
                destroyAnimation.forbidMaterialUpdate = true;
            }

            base.PlayDeath();
        }

        public override PlayerUnitData.Color Color()
        {
            // Casts on each call, so unitData of any type other than ColorWallUnitData throws
            // InvalidCastException here.
            return ((ColorWallUnitData)unitData).wallColor;
        }

        protected override void SetIncomingDamageColor(PlayerUnitData.Color attackerColor)
        {
            // Picks the sound for a hit that won't destroy the wall: the ignore sound for a
            // different color, the take-damage sound for the same one.
            bool attackerWallColorMismatchedWithMyColor = !(attackerColor == Color());

            if (attackerWallColorMismatchedWithMyColor)
            {
                attackSoundEvent = ignoreDamageSoundEvent;
            }
            else
            {
                attackSoundEvent = takeDamageSoundEvent;
            }
        }

        private void TrySwitchSprite()
        {
            // Thresholds use integer division of the configured attackValue. With 10, 10 / 3 = 3
            // and 10 / 3 * 2 = 6, so the level-2 sprite shows at 3 or below and the level-1 sprite
            // at 6 or below. The level-2 test comes first, so a hit from 10 straight to 2 skips
            // the level-1 sprite.
            if (!damagedSpriteLevel2 && GetAttackValue() <= Settings.GetWallUnitSettings().attackValue / 3)
            {
                switch (((ColorWallUnitData)unitData).wallColor)
                {
                    case PlayerUnitData.Color.BLUE:
                        spriteImage.SetSprite(DAMAGED_SPRITE_BLUE_LEVEL2);
                        break;
                    case PlayerUnitData.Color.RED:
                        spriteImage.SetSprite(DAMAGED_SPRITE_RED_LEVEL2);
                        break;
                    case PlayerUnitData.Color.GREEN:
                        spriteImage.SetSprite(DAMAGED_SPRITE_GREEN_LEVEL2);
                        break;
                    case PlayerUnitData.Color.YELLOW:
                        spriteImage.SetSprite(DAMAGED_SPRITE_YELLOW_LEVEL2);
                        break;
                    case PlayerUnitData.Color.PURPLE:
                        spriteImage.SetSprite(DAMAGED_SPRITE_PURPLE_LEVEL2);
                        break;
                    default:
                        break;
                }

                // The flag is cleared before SetNight(true) runs, so that call sees the unit as
                // not in night mode after the sprite swap.
                if (nightTextureActive)
                {
                    nightTextureActive = false;
                    SetNight(true);
                }

                // This blocks any later switch from both this branch and the level-1 branch.
                damagedSpriteLevel2 = true;
            }
            else if (!damagedSpriteLevel1 && !damagedSpriteLevel2 && GetAttackValue() <= Settings.GetWallUnitSettings().attackValue / 3 * 2)
            {
                switch (((ColorWallUnitData)unitData).wallColor)
                {
                    case PlayerUnitData.Color.BLUE:
                        spriteImage.SetSprite(DAMAGED_SPRITE_BLUE);
                        break;
                    case PlayerUnitData.Color.RED:
                        spriteImage.SetSprite(DAMAGED_SPRITE_RED);
                        break;
                    case PlayerUnitData.Color.GREEN:
                        spriteImage.SetSprite(DAMAGED_SPRITE_GREEN);
                        break;
                    case PlayerUnitData.Color.YELLOW:
                        spriteImage.SetSprite(DAMAGED_SPRITE_YELLOW);
                        break;
                    case PlayerUnitData.Color.PURPLE:
                        spriteImage.SetSprite(DAMAGED_SPRITE_PURPLE);
                        break;
                    default:
                        break;
                }

                // Same night handling as for the level-2 sprite.
                if (nightTextureActive)
                {
                    nightTextureActive = false;
                    SetNight(true);
                }

                damagedSpriteLevel1 = true;
            }
        }
    }
}
