/*
 * An enemy that plays attack particles when it attacks. After the attack it plays a one-shot cast
 * animation with its own particles, then returns to idle.
 */
using UnityEngine;

using Spine;
using Spine.Unity;
using DG.Tweening;
using Game.Base;
using Game.Base.Confgis;
using Game.Base.Units;

namespace Game.Behaviour
{
	public class NecromancerUnit : EnemyUnit
	{
		[SerializeField]
		private string castAnimationName;

		[SerializeField]
		private ParticleSystem castParticles;

		[SerializeField]
		private ParticleSystem attackParticles;

        protected override string UnitNameKey { get { return Settings.GetNecromancerSettings().unitNameKey; } }
        protected override string DescriptionKey { get { return Settings.GetNecromancerSettings().unitDescriptionKey; } }

		public override void Attack ()
		{
			base.Attack ();
			attackParticles.Play (true);
		}

		public override void PlayAttackEnd ()
		{
			base.PlayAttackEnd ();

			animationComponent.state.SetAnimation (0, castAnimationName, false);
			// Frustum culling is off for the cast and is restored when the cast completes.
			animationComponent.frustumCulling = false;
			// Declared before assignment so the lambda can unsubscribe itself on the first
			// Complete event, which makes the handler run only once.
			Spine.AnimationState.CompleteDelegate onComplete = null; 
			onComplete = (state, trackIndex, loopCount) => {
				animationComponent.state.Complete -= onComplete;
				animationComponent.state.SetAnimation (0, idleAnimationName, true);
				animationComponent.frustumCulling = true;
			};
			animationComponent.state.Complete += onComplete;
			castParticles.Play (true);
		}
	}
}
