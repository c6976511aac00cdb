/*
 * Boss version of the undead unit with fixed name and description keys. It can heal itself at the
 * end of its own attack. When it is immortal and its data reports damage, PlayAttackEnd plays heal
 * particles, revives the data and, if attack stays positive, moves the camera to the boss and then
 * plays the win animation once. SetCamera must be called before that path runs.
 */
using Game.Base;
using Game.Controllers;

using Game.Base.Units;

using DG.Tweening;
using UnityEngine;
using System.Collections;
using Game.Behaviour;

namespace Game.Behaviour
{
	public class SkeletonUnitBoss : UndeadUnit {

		private const string DESCRIPTION_KEY = "skeleton_boss_description";
		private const string NAME_KEY = "skeleton_boss_name";

		[SerializeField] private ParticleSystem healParticles;

		private CameraController cameraController;

		protected override string DescriptionKey {
			get {
				return DESCRIPTION_KEY;
			}
		}

		protected override string UnitNameKey {
			get {
				return NAME_KEY;
			}
		}

		public override void PlayAttackEnd()
		{
			base.PlayAttackEnd ();
			if (this.Immortal) {
				// Casts assume the unit's data is a SkeletonBossUnitData. The attack text is
				// refreshed after Revive.
				SkeletonBossUnitData skelBoss = (SkeletonBossUnitData)this.unitData;
				if (skelBoss.Damaged) {
					if (healParticles != null)
						healParticles.Play(true);
					((UndeadUnitData)this.unitData).Revive ();
					if (this.GetAttackValue () > 0) {
						cameraController.DoMoveX(transform.position.x, 2000f, true).OnComplete(()=>{
							StartCoroutine(PlayAttackWinAnimation());
						});
					}
						
					this.attackText.text = this.unitData.AttackValue.ToString ();
				}
			}
		}

		public void SetCamera(CameraController cameraController)
		{
			this.cameraController = cameraController;
		}

		/// <summary>
		/// Also refreshes and shows the attack badge.
		/// </summary>
		protected override void Revived ()
		{
			base.Revived ();
			this.attackText.text = GetAttackValue ().ToString ();
			attackValueSprite.gameObject.SetActive (true);
		}

		/// <summary>
		/// Waits the win animation's length, taken from the skeleton data, then returns to idle, so
		/// the looping win plays for one cycle.
		/// </summary>
		private IEnumerator PlayAttackWinAnimation()
		{
			this.animationComponent.state.SetAnimation(0, winAnimationName, true);
			yield return new WaitForSeconds(animationComponent.state.Data.SkeletonData.FindAnimation(winAnimationName).Duration);
			this.animationComponent.state.SetAnimation(0, idleAnimationName, true);
		}
	}
}
