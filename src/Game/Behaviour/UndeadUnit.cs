/*
 * An enemy unit whose data may carry an immortal flag. While immortal it uses its own skin and
 * attack animation and shows sword particles. When an attack ends with the unit off its idle
 * animation, it waits a delay, revives through its data, plays a resurrect animation and goes back
 * to idle. Initialize subscribes SetImmortal to the data's ImmortalChanged event only when the
 * unit starts immortal. A later flag change then rebuilds the skeleton with the matching skin, or
 * fades a dead unit out. Destroy and SendDestroyEnemieEvent do nothing while the flag is set.
 */
using DG.Tweening;
using Game.Base;
using static Game.Base.AudioManager;
using Game.Base.Units;
using SmartLocalization;
using Spine.Unity;
using System;
using UnityEngine;

namespace Game.Behaviour
{
    public class UndeadUnit : EnemyUnit
    {
        [SerializeField]
        private float delayBeforeRevive = 0.3f;

        [SerializeField]
        private string necromancerAttackName;

        [SerializeField]
        private string normalAttackName;

        [SerializeField]
        private string resurrectAnimationName;

        [SerializeField]
        private ParticleSystem deathParticles;

        [SerializeField]
        private ParticleSystem swordParticles;

        [SerializeField]
        private string immortalSkinName;

        [SerializeField]
        private string normalSkinName;

        [SerializeField]
        private float reviveTime;

        [SerializeField]
        private SoundEvent attackSoundEvent2;


        public float DelayBeforeRevive { get { return delayBeforeRevive; } }

        /// <summary>
        /// Read from the data on every access, so it always reflects the current flag. Data of any
        /// other type throws InvalidCastException here.
        /// </summary>
        public bool Immortal { get { return ((UndeadUnitData)unitData).Immortal; } }

        public float ReviveTime { get { return reviveTime; } }

        protected override string UnitNameKey { get { return Settings.GetSkeletonSettings().unitNameKey; } }

        protected override string DescriptionKey {
            get
            {
                if (((UndeadUnitData)unitData).Immortal)
                    return Settings.GetSkeletonSettings().descriptionKeySkeletonImmortal; 

                return Settings.GetSkeletonSettings().unitDescriptionKey;
            }
        }

        protected override SoundEvent AttackSoundEvent {
            get {
                // With int bounds the upper limit is exclusive, so this yields 0 or 1. Each attack
                // plays either the second sound or the base sound, at roughly even odds.
                int randomIndex = UnityEngine.Random.Range(0, 2);
                if (randomIndex == 1)
                    return attackSoundEvent2;

                return base.AttackSoundEvent;
            }
        }


        public override void Initialize(UnitData unitData)
        {
            base.Initialize(unitData);
            // Data of the wrong type only logs an error, because the cast inside the Immortal
            // getter also throws InvalidCastException. base.Initialize has already run by then.
            try
            {
                var skeletonData = (UndeadUnitData)unitData;
                if (Immortal)
                {
                    // This is the only place the handler is subscribed, so only units that start
                    // immortal react to later flag changes. SetImmortal(true) applies the immortal
                    // skin and attack right away.
                    skeletonData.ImmortalChanged += SetImmortal;
                    SetImmortal(true);
                }
                else
                {
                    // Units that start mortal never need either particle system. The null checks
                    // in SetFreeze cover them once they are gone.
                    Destroy(swordParticles.gameObject);
                    Destroy(deathParticles.gameObject);
                }
            }
            catch (InvalidCastException)
            {
                Debug.LogError("Not skeleton data passed to skeleton unit");
            }
        }

        public override void Destroy()
        {
            // While immortal the whole teardown is skipped and the unit stays on the field.
            // Removing a handler that was never added does nothing, so mortal units pass through
            // safely.
            if (!((UndeadUnitData)unitData).Immortal)
            {
                var skeletonData = (UndeadUnitData)unitData;
                skeletonData.ImmortalChanged -= SetImmortal;
                base.Destroy();
            }
        }

        public override void PlayAttackEnd()
        {
            base.PlayAttackEnd();
            // Any animation other than idle at the end of an attack triggers a revive, but only
            // while the flag is still set.
            if (Immortal && animationComponent.AnimationName != idleAnimationName)
            {
                Revive();
            }
        }
        public override bool CanMoveAfterAttack()
        {
            // A dead immortal unit still counts as able to move on, since it is about to revive.
            return (IsAlive() || Immortal);
        }

        /// <summary>
        /// Overridable hook run once the resurrect animation completes.
        /// </summary>
        protected virtual void Revived()
        {
            animationComponent.state.SetAnimation(0, idleAnimationName, true);
            animationComponent.frustumCulling = true;
        }

        private void Revive()
        {
            // The revive runs after DelayBeforeRevive seconds. It undoes PlayDeath's particle
            // changes, sword particles on and death particles off.
            Helpers.Invoke(() =>
            {
                ((UndeadUnitData)unitData).Revive();

                swordParticles.Play();
                deathParticles.gameObject.SetActive(false);

                animationComponent.state.SetAnimation(0, resurrectAnimationName, false);
                // The delegate is declared as null first so the lambda can refer to itself. It
                // removes itself on the first Complete, so Revived runs once instead of on every
                // later completion on this state.
                Spine.AnimationState.CompleteDelegate onComplete = null;
                onComplete = (state, trackIndex, loopCount) =>
                {
                    animationComponent.state.Complete -= onComplete;
                    Revived();
                };
                animationComponent.state.Complete += onComplete;

            }, DelayBeforeRevive);
        }

        protected override void PlayDeath()
        {
            base.PlayDeath();
            if (Immortal)
            {
                deathParticles.gameObject.SetActive(true);
                swordParticles.Stop(true);
            }
        }

        /// <summary>
        /// First selects the attack animation for the new flag. A dead unit stops its death
        /// particles. If track 0 is empty, its alpha tweens from 1 to 0 over 0.4 s and then
        /// base.Destroy runs, which bypasses this class's immortal guard. The destroy event is sent
        /// after that.
        /// </summary>
        private void SetImmortal(bool value)
        {
            if (value)
            {
                attackAnimationName = necromancerAttackName;
            }
            else
            {
                attackAnimationName = normalAttackName;
            }

            if (!IsAlive())
            {
                if (deathParticles != null && deathParticles.gameObject.activeSelf)
                {
                    deathParticles.Stop(true);
                }

                if (animationComponent.AnimationState.GetCurrent(0) == null)
                {
                    DOVirtual.Float(1, 0, 0.4f, val =>
                    {
                        var c = animationComponent.skeleton.GetColor();
                        c.a = val;
                        animationComponent.skeleton.SetColor(c);
                    }).OnComplete(() => base.Destroy());
                }

                SendDestroyEnemieEvent();
                return;
            }

            // Initialize(true) below rebuilds the skeleton and its state. The current animation
            // name and loop flag are saved here so they can be reapplied afterwards.
            var currentTrack = animationComponent.state.GetCurrent(0);
            var currentAnimation = currentTrack.animation.name;
            var currentLoop = currentTrack.loop;
            
            if (value)
            {
                animationComponent.initialSkinName = immortalSkinName;
                swordParticles.Play();
            } else
            {
                animationComponent.initialSkinName = normalSkinName;
                deathParticles.Stop(true);
                swordParticles.Stop(true);

                // Each child system is moved to the end of its cycle with looping off, so nothing
                // restarts after the stop.
                foreach (ParticleSystem ps in swordParticles.GetComponentsInChildren<ParticleSystem>())
                {
                    ps.time = ps.duration;
                    ps.loop = false;
                }
            }

            animationComponent.forbidMaterialUpdate = false;
            // Night mode is switched off before the rebuild and back on after it, so the night
            // setting is applied to the rebuilt skeleton. forbidMaterialUpdate is false only
            // during the rebuild.
            bool wasNight = nightTextureActive;
            if (nightTextureActive)
            {
                SetNight(false);
            }

            animationComponent.Initialize(true);
            animationComponent.state.SetAnimation(0, currentAnimation, currentLoop);
            animationComponent.forbidMaterialUpdate = true;

            if (wasNight)
            {
                SetNight(true);
            }
        }


        public override void SetFreeze(bool val)
        {
            // Freezing stops and parks the sword particles. Unfreezing turns looping back on and
            // restarts them, but only for immortal units.
            base.SetFreeze(val);
            if (val)
            {
                if (swordParticles != null)
                {
                    swordParticles.Stop(true);
                    foreach (ParticleSystem ps in swordParticles.GetComponentsInChildren<ParticleSystem>())
                    {
                        ps.time = ps.duration;
                        ps.loop = false;
                    }
                }
            }
            else if (Immortal && swordParticles != null)
            {
                foreach (ParticleSystem ps in swordParticles.GetComponentsInChildren<ParticleSystem>())
                {
                    ps.loop = true;
                }
                swordParticles.Play(true);
            }
        }

        protected override void SendDestroyEnemieEvent()
        {
            // Only a mortal unit reports its destruction, so an immortal one is not counted as
            // gone.
            if (!Immortal)
                base.SendDestroyEnemieEvent();
        }
    }
}
