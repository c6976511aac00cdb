/*
 * Drives an enemy from its UnitData. Initialize must run first: it creates the shared property
 * block, stores the data, sets up the attack value display and idle loop, and creates the quest
 * sender. TakeDamage updates the data and display, and once the data reports death it plays the
 * death effects and sends the destroy-enemy quest event. Freezing shifts the unit in depth and
 * pauses its animation, and the kill hint blinks while the body is dimmed.
 */
using UnityEngine;

using Spine;
using Spine.Unity;
using DG.Tweening;
using Game.Base;
using Game.Base.Confgis;
using Game.Base.Quests;
using Game.Base.Units;

namespace Game.Behaviour
{
	public class EnemyUnit : Unit
	{
		/// <summary>
		/// Every attack and life query reads this, so Initialize must set it before any other call.
		/// </summary>
		protected global::Game.Base.Units.UnitData unitData;

		[SerializeField]
		private Transform unitBottom;
		public Vector3 UnitBottom { get { return unitBottom.position; } }

		[SerializeField]
		private MeshRenderer killHint;
		[SerializeField]
		private float blinkDuration = 2.0f;
		[SerializeField]
		private AnimationCurve killHintBlinkCurve;

		private GameObject freezeObject;
		private bool frozen;
		public bool Frozen { get { return frozen; } }
		
		/// <summary>
		/// One block is reused for every renderer write, and each write reads the renderer's
		/// current block first so its other properties survive.
		/// </summary>
		private MaterialPropertyBlock colorPropertyBlock;
		private Tweener blinkTweener;

		private QuestsEventSender questsEventSender;

		protected override string UnitNameKey { get { return Settings.GetBaseEnemyUnitSettings().unitNameKey; } }
		protected override string DescriptionKey { get { return Settings.GetBaseEnemyUnitSettings().unitDescriptionKey; } }

		protected override void PlayDeath ()
		{
			base.PlayDeath ();
			ScoresFXManager.CreateFXForEnemyUnit(transform.position - new Vector3(0, 0, 1), unitData.Scores, PlayerUnitData.Color.NONE);
		}

		public virtual void Initialize(global::Game.Base.Units.UnitData unitData)
		{
			colorPropertyBlock = new MaterialPropertyBlock ();

			this.unitData = unitData;
			int attackValue = GetAttackValue ();
			// At setup the display shows only for values above 1, so a value of 1 starts hidden.
			// After damage it shows for any value above 0.
			if (attackValue > 1) {
				attackText.text = attackValue.ToString ();
				attackValueSprite.gameObject.SetActive (true);
			} else {
				attackValueSprite.gameObject.SetActive (false);
			}

			if (animationComponent != null) {
				animationComponent.Initialize (true);
                animationComponent.state.SetAnimation (0, idleAnimationName, true);
			}

			if(global::Game.Base.Configs.PlayerParams.IsUnitTutorialAvailable<EnemyUnit>(this)) {
        		TutorialNeeded = true;
        		TutorialMain.Instance.EnemyUnitTutorialActive = true;
			}

            questsEventSender = new QuestsEventSender(new []{ QuestEventType.DESTROY_ENEMIE });
		}




		public override PlayerUnitData.Color Color ()
		{
			return PlayerUnitData.Color.NONE;
		}

		public override int GetAttackValue()
		{
			return unitData.AttackValue;
		}

		public override bool IsAlive()
		{
			return unitData.IsAlive ();
		}

		/// <summary>
		/// This default ignores the attacker, and subclasses can override it to filter damage by
		/// attacker color.
		/// </summary>
		public virtual void TakeDamage (int value, PlayerFieldUnitBase attacker)
		{
			TakeDamage (value);
		}

		public override void TakeDamage (int value)
		{
			unitData.TakeDamage (value);

			int attackValue = GetAttackValue ();
			if (attackValue > 0) {
				attackText.text = attackValue.ToString ();
				attackValueSprite.gameObject.SetActive (true);
			} else {
				attackValueSprite.gameObject.SetActive (false);
			}
			if (!IsAlive ()) {
				PlayDeath ();
				SendDestroyEnemieEvent ();
			}
		}

		/// <summary>
		/// Unfreezes first so the depth shift and paused animation are undone. It then deals damage
		/// equal to the current attack value through the normal path, so death effects and the
		/// quest event follow if the data reports death.
		/// </summary>
		public override void KillInstantly ()
		{
			if (frozen) {
				SetFreeze (false);
			}
			TakeDamage (GetAttackValue ());
		}

		public virtual void PlayAttackEnd ()
		{
		}

		public virtual void SetFreeze(bool val)
		{
			// This guard keeps the z shift symmetric. Without it, freezing twice would push the
			// unit by translateOnDeath + 10 a second time, and one unfreeze would undo only one of
			// those shifts.
			if (frozen == val) {
				return;
			}
			if (val) {
				transform.Translate (0f, 0f, translateOnDeath + 10f);

				// The effect object is taken from the pool once and faded in over one second.
				// Later freezes only reactivate it, with no fade.
				if (freezeObject == null) {
					freezeObject = GameObjectsPool.GetFreezeEffectObject ();
					freezeObject.transform.parent = transform;
					freezeObject.transform.localPosition = Vector3.zero;
					var freezeSprite = freezeObject.GetComponentInChildren<tk2dSprite> ();
					DOVirtual.Float (0.0f, 1.0f, 1.0f, (float alpha) => {
						var col = freezeSprite.color;
						col.a = alpha;
						freezeSprite.color = col;
					}).SetEase(Ease.Linear);
				} else {
					freezeObject.SetActive (true);
				}

				if (animationComponent != null) {
					animationComponent.timeScale = 0;
				}
			} else {
				transform.Translate (0f, 0f, -translateOnDeath - 10f);

				if (freezeObject != null) {
					freezeObject.SetActive (false);
				}

				if (animationComponent != null) {
					animationComponent.timeScale = 1;
				}
			}
			frozen = val;
		}

		public virtual bool CanMoveAfterAttack()
		{
			return IsAlive ();
		}

		public virtual void SetIncomingDamage(int damage, PlayerUnitData.Color attackerColor)
		{
			;
		}

		public void ShowKillHint(bool show)
		{
			killHint.gameObject.SetActive (show);
			if (skeletonRenderers == null) {
				skeletonRenderers = imageParent.GetComponentsInChildren<MeshRenderer> (true);
			}

			// A new blink replaces any running one and then loops forever as a yoyo. Alpha goes
			// from 0 to 1 over blinkDuration along the curve and then back, so with the default 2
			// s one full cycle takes 4 s.
			if (show) {
				if (blinkTweener != null) {
					blinkTweener.Kill ();
				}
				blinkTweener = DOVirtual.Float (0, 1, blinkDuration, (float val) => {
					SetBlinkColor (val);
				}).SetLoops (-1, LoopType.Yoyo).SetEase (killHintBlinkCurve);

				SetBlinkColor (1);

				foreach (var renderer in skeletonRenderers) {
					renderer.GetPropertyBlock (colorPropertyBlock);
					colorPropertyBlock.SetColor ("_MultiplyColor", new Color (0.5f, 0.5f, 0.5f, 1.0f));
					renderer.SetPropertyBlock (colorPropertyBlock);
				}
			} else {
				foreach (var renderer in skeletonRenderers) {
					renderer.GetPropertyBlock (colorPropertyBlock);
					colorPropertyBlock.SetColor ("_MultiplyColor", new Color (1.0f, 1.0f, 1.0f, 1.0f));
					renderer.SetPropertyBlock (colorPropertyBlock);
				}

				SetBlinkColor (0);
				if (blinkTweener != null) {
					blinkTweener.Kill ();
				}
			}
		}

		protected virtual void SendDestroyEnemieEvent ()
		{
			questsEventSender.NotifyObservers (QuestEventType.DESTROY_ENEMIE);
		}

		protected void SetBlinkColor(float a)
		{
			killHint.GetPropertyBlock (colorPropertyBlock);
			colorPropertyBlock.SetColor ("_MultiplyColor", new Color (1.0f, 1.0f, 1.0f, a));
			killHint.SetPropertyBlock (colorPropertyBlock);
		}

		private void OnDestroy()
		{
			blinkTweener.Kill ();
		}
	}
}
