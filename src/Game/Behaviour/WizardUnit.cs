/*
 * An enemy wizard whose color in WizardUnitData picks its skin, its description key and its pooled
 * particle effects. During play Initialize parents a looping idle effect to the ball. Attack
 * spawns an attack effect at the ball, and PlayDeath spawns a death effect at the placeholder and
 * stops the idle effect. SetFreeze stops and parks the idle effect, or restarts it.
 */
using DG.Tweening;
using Game.Base;
using Game.Base.Configs;
using Game.Base.Units;
using SmartLocalization;
using Spine.Unity;
using System;
using UnityEngine;

namespace Game.Behaviour
{
    public class WizardUnit : EnemyUnit
    {
        [SerializeField]
        private Transform ball;

        [SerializeField]
        private Transform deathParticlesPlaceholder;

        private ParticleSystem ballParticles;

        private const string SKIN_RED = "red";
        private const string SKIN_GREEN = "green";
        private const string SKIN_BLUE = "blue";
        private const string SKIN_YELLOW = "yellow";
        private const string SKIN_PURPLE = "purple";

        protected override string UnitNameKey { get { return Settings.GetWizardSettings().unitNameKey; } }

        /// <summary>
        /// Reports the color stored in the data, not a value held on the unit.
        /// </summary>
        public override PlayerUnitData.Color Color()
        {
            return ((WizardUnitData)unitData).color;
        }

        protected override string DescriptionKey {
            get
            {
                // A color with no case here leaves the key null.
                string descriptionKey = null;
                WizardUnitSettings settings = Settings.GetWizardSettings();
                switch (((WizardUnitData)unitData).color)
                {
                    case PlayerUnitData.Color.BLUE:
                        descriptionKey = settings.descriptionKeyBlue;
                        break;
                    case PlayerUnitData.Color.RED:
                        descriptionKey = settings.descriptionKeyRed;
                        break;
                    case PlayerUnitData.Color.GREEN:
                        descriptionKey = settings.descriptionKeyGreen;
                        break;
                    case PlayerUnitData.Color.YELLOW:
                        descriptionKey = settings.descriptionKeyYellow;
                        break;
                    case PlayerUnitData.Color.PURPLE:
                        descriptionKey = settings.descriptionKeyPurple;
                        break;
                }

                return descriptionKey;
            }
        }

        public override void Initialize(UnitData unitData)
        {
            base.Initialize(unitData);
            var wizardData = (WizardUnitData)unitData;
            // Any color outside the five cases throws. base.Initialize has already run at that
            // point.
            string skinName = string.Empty;
            switch (wizardData.color)
            {
                case PlayerUnitData.Color.BLUE:
                    skinName = SKIN_BLUE;
                    break;
                case PlayerUnitData.Color.RED:
                    skinName = SKIN_RED;
                    break;
                case PlayerUnitData.Color.GREEN:
                    skinName = SKIN_GREEN;
                    break;
                case PlayerUnitData.Color.YELLOW:
                    skinName = SKIN_YELLOW;
                    break;
                case PlayerUnitData.Color.PURPLE:
                    skinName = SKIN_PURPLE;
                    break;
                default:
                    throw new Exception("Unit color not setted up");
            }

            // The skin is set before Initialize(true) so the rebuilt skeleton uses it. Idle is
            // then started as a loop on track 0.
            animationComponent.initialSkinName = skinName;
            animationComponent.Initialize(true);
            animationComponent.state.SetAnimation(0, idleAnimationName, true);

            // The idle effect is taken from the pool only in play mode. PlayDeath and SetFreeze
            // read ballParticles unguarded, so they expect Initialize to have run during play.
            if (Application.isPlaying)
            {
                ballParticles = GameObjectsPool.GetWitchIdleEffects(wizardData.color).GetComponent<ParticleSystem>();
                ballParticles.transform.parent = ball;
                ballParticles.transform.localPosition = Vector3.zero;
            }
        }

        public override void Attack()
        {
            base.Attack();
            // The effect is parented to the ball only to take its position. It is then detached so
            // it stays where it spawned, in world space, even if the wizard moves.
            GameObject attackEffect = GameObjectsPool.GetWitchAttackEffects(((WizardUnitData)unitData).color);
            attackEffect.transform.parent = ball;
            attackEffect.transform.localPosition = Vector3.zero;
            attackEffect.transform.parent = null;
        }

        protected override void PlayDeath()
        {
            base.PlayDeath();
            GameObject deathEffect = GameObjectsPool.GetWitchDeathEffects(((WizardUnitData)unitData).color);
            // The death effect stays parented to the placeholder, unlike the attack effect.
            deathEffect.transform.parent = deathParticlesPlaceholder;
            deathEffect.transform.localPosition = Vector3.zero;
            ballParticles.Stop(true);
        }

        public override void SetFreeze(bool val)
        {
            // Freezing stops the idle effect and moves each child to the end of its cycle with
            // looping off. Unfreezing turns looping back on and plays it again.
            base.SetFreeze(val);
            if (val)
            {
                ballParticles.Stop(true);
                foreach (ParticleSystem ps in ballParticles.GetComponentsInChildren<ParticleSystem>())
                {
                    ps.time = ps.duration;
                    ps.loop = false;
                }
            }
            else
            {
                foreach (ParticleSystem ps in ballParticles.GetComponentsInChildren<ParticleSystem>())
                {
                    ps.loop = true;
                }
                ballParticles.Play(true);
            }
        }
    }
}
