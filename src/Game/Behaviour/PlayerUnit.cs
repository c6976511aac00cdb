/*
 * Drives the on-field look of a player knight from its PlayerUnitData. Initialize subscribes to
 * the data's upgrade, effect, color and cleanse events, so later changes arrive as callbacks.
 * Upgrades and color changes go through OnUnitUpgrade, which does several things in turn: it
 * rebuilds the Spine skin from level and color in SetNormalState, reapplies night mode, swaps
 * pooled aura objects, shows a level-up effect and, from level 2 up, reports a knight creation to
 * quests. Petrification hides the skeleton behind a stone sprite and keeps a pooled stone-removal
 * effect parked under the unit, ready to play when the stone goes. Initialize must run before the
 * other members, since nearly all of them read unitData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Controllers;

using Game.Base;
using Game.Base.Confgis;
using Game.Base.Units;
using static Game.Base.AudioManager;
using Game.Base.Quests;
using Game.Behaviour;


using DG.Tweening;
using Spine.Unity;

namespace Game.Behaviour
{
	public class PlayerUnit : PlayerFieldUnitBase
	{
		/// <summary>
		/// Duration in seconds of the alpha tweens used by both DisappearForUndo and AppearForUndo.
		/// </summary>
		public const float DISAPPEAR_TIME = 0.5f;
		public const float APPEAR_TIME = 0.5f;

		/// <summary>
		/// Swapped into the animation component by SetNormalState for level 2 and level 3. At level
		/// 1 the component keeps whatever asset it already has.
		/// </summary>
		[SerializeField] private Spine.Unity.SkeletonDataAsset skeletonLevel2;
		[SerializeField] private Spine.Unity.SkeletonDataAsset skeletonLevel3;
		/// <summary>
		/// Stone overlay. Its active flag is what GetDescriptionParams, SetNight,
		/// SetPetrificationLevel1 and OnEffectsCleansed test to decide whether the unit is
		/// currently shown petrified.
		/// </summary>
		[SerializeField] private tk2dSprite petrificationSprite;
		[SerializeField] private Transform auraShieldPlaceholder;
		[SerializeField] private Transform auraSwordPlaceholder;
		[SerializeField] private Transform lvlUpPlaceholder;
		[SerializeField] private Transform mistPlaceholder;
		[SerializeField] private tk2dSprite swordSprite;
		[SerializeField] private tk2dSprite lvl3handle;
		[SerializeField] private Transform bottom;
		[SerializeField] private SoundEvent attackSoundEvent2;
		[SerializeField] private SoundEvent attackSoundEvent3;
        [SerializeField] private KnightBackFire backFireParticles;

		/// <summary>
		/// The sleep animation doubles as the night pose: SetSleep, SetNormalState and the
		/// description code all use it when nightTextureActive is set.
		/// </summary>
		[SerializeField] private string fearAnimationName = "fear";
		[SerializeField] private string runAnimationName = "run";
		[SerializeField] private string sleepAnimationName = "zzz";


		/// <summary>
		/// Pooled aura instances, or null when the unit has none. They are returned to
		/// GameObjectsPool before replacement and on Destroy.
		/// </summary>
		private GameObject shieldAuraObject;
		private GameObject swordAuraObject;
		private PlayerUnitData unitData;
		/// <summary>
		/// Kept so SetNormalState can replay the fear loop after reinitializing the skeleton, which
		/// resets its animation.
		/// </summary>
		private bool fearActive;
		/// <summary>
		/// Last value passed to ToggleHelp, so OnUnitUpgrade can restore the attack badge after an
		/// upgrade.
		/// </summary>
		private bool showHelp;
		/// <summary>
		/// Inactive pooled removal effect parented to this unit while it is petrified. It is
		/// activated, and handed back to the pool, when the stone is removed.
		/// </summary>
		private GameObject stoneEffect;

		private QuestsEventSender questsEventSender;

		/// <summary>
		/// Skin name is prefix plus color, e.g. level 2 and BLUE give "02_blue".
		/// </summary>
		private const string LEVEL1_PREFIX = "01_";
		private const string LEVEL2_PREFIX = "02_";
		private const string LEVEL3_PREFIX = "03_";


		private const string SKIN_RED = "red";
		private const string SKIN_GREEN = "green";
		private const string SKIN_BLUE = "blue";
		private const string SKIN_YELLOW = "yellow";
		private const string SKIN_PURPLE = "purple";

		/// <summary>
		/// E.g. red at level 3 gives "weapon_red_03". The stone template takes color, level and the
		/// numeric value of the petrification effect.
		/// </summary>
		private const string WEAPON_NAME_TEMPLATE = "weapon_{0}_0{1}";
		private const string STONE_NAME_TEMPLATE = "stone_{0}_{1}_{2}";

		protected override string UnitNameKey
		{
			get { return Settings.GetPlayerSettings().unitNameKey; }
		}

		/// <summary>
		/// A level-1 petrified unit reports an empty rect instead of the base one.
		/// </summary>
		public override Rect TutorialFixRect
		{
			get {
				if (unitData.HasEffect (PlayerUnitEffect.PETRIFICATION_LEVEL1))
					return new Rect ();
				
				return base.TutorialFixRect;
			}
		}


		/// <summary>
		/// Levels outside 1 to 3 get a null key.
		/// </summary>
		protected override string DescriptionKey
		{
			get
			{
				switch (this.unitData.Level)
				{
					case 1:
						return Settings.GetPlayerSettings().unitDescriptionKeylvl1;
					case 2:
						return Settings.GetPlayerSettings().unitDescriptionKeylvl2;
					case 3:
						return Settings.GetPlayerSettings().unitDescriptionKeylvl3;
				}
				return null;
			}
		}

		/// <summary>
		/// Static, so it is shared by every PlayerUnit. It is filled from the first level-up
		/// effect's particle duration in ShowUpgradeFx.
		/// </summary>
		public static float UpgradeFxDuration{ get; private set; }

		/// <summary>
		/// Random.Range with int bounds excludes 4, giving 0 to 3. Cases 0 and 3 both use the base
		/// sound, so it plays half the time and each alternative a quarter.
		/// </summary>
		protected override SoundEvent AttackSoundEvent
		{
			get
			{
				switch (UnityEngine.Random.Range(0, 4))
				{
					case 0:
						return base.AttackSoundEvent;
					case 1:
						return attackSoundEvent2;
					case 2:
						return attackSoundEvent3;
					default:
						return base.AttackSoundEvent;
				}
			}
		}

		/// <summary>
		/// The petrification setup reads this.unitData, so it must follow the assignment. If both
		/// petrification levels are present, level 1 wins. SetNormalState then builds the skin, and
		/// the quest sender is created last; OnUnitUpgrade needs it.
		/// </summary>
		public void Initialize(PlayerUnitData unitData)
		{
			unitData.UnitUpgraded += OnUnitUpgrade;
			unitData.EffectAdded += OnEffectAdded;
			unitData.EffectRemoved += OnEffectRemoved;
			unitData.ColorChanged += ChangeUnitColor;
			unitData.EffectsCleansed += OnEffectsCleansed;


			this.unitData = unitData;

			if (unitData.HasEffect (PlayerUnitEffect.PETRIFICATION_LEVEL1))
				SetPetrificationLevel1 (true);
			else if (unitData.HasEffect (PlayerUnitEffect.PETRIFICATION_LEVEL2))
				SetPetrificationLevel2 (true);

			attackValueSprite.gameObject.SetActive(false);
			SetNormalState();
            backFireParticles.Stop();

			questsEventSender = new QuestsEventSender (
				new []{ QuestEventType.CREATE_KNIGHTS }
			);
		}

        /// <summary>
        /// Turning the fire on also recolors the particles to the unit's current color, but only
        /// when they differ.
        /// </summary>
        public void ShowBackFire(bool show)
        {
            if (show)
            {
                backFireParticles.Play();
                if(backFireParticles.Color != Color())
                    backFireParticles.SetColor(Color());
            }
            else
            {
                backFireParticles.Stop();
            }
        }

		/// <summary>
		/// Stores the new color, then replays the upgrade path with zero scores, so the visuals are
		/// rebuilt but no score effect is spawned.
		/// </summary>
		public void ChangeUnitColor(PlayerUnitData.Color newColor)
		{
			this.unitData.color = newColor;
			OnUnitUpgrade(0);
		}

		/// <summary>
		/// Damage is applied to the data first, so IsAlive reflects it. On death the badge is
		/// hidden before the death animation. The attack text is refreshed in every case.
		/// </summary>
		public override void TakeDamage(int value)
		{
			unitData.TakeDamage(value);
			if (!IsAlive())
			{
				ToggleHelp(false);
				this.PlayDeath();
			}
			UpdateAttackText();
		}

		/// <summary>
		/// Passes the current attack value as damage, then calls Destroy directly rather than
		/// PlayDeath.
		/// </summary>
		public override void KillInstantly()
		{
			unitData.TakeDamage(unitData.AttackValue);
			Destroy();
		}


		/// <summary>
		/// The badge is shown only for attack values above 1. Activating it at 1 or less leaves the
		/// badge as it was. showHelp is stored either way.
		/// </summary>
		public override void ToggleHelp(bool active)
		{
			if (active && GetAttackValue()>1)
			{
				attackValueSprite.gameObject.SetActive(true);
				attackText.text = this.GetAttackValue().ToString();
			}
			else if (!active)
				attackValueSprite.gameObject.SetActive(false);
		

			showHelp = active;
		}

		/// <summary>
		/// Runs the base teardown first, then returns any auras to the pool and detaches the
		/// handlers that Initialize attached.
		/// </summary>
		public override void Destroy()
		{

			base.Destroy();

			if (shieldAuraObject != null)
				GameObjectsPool.ReturnObject(shieldAuraObject);
			if (swordAuraObject != null)
				GameObjectsPool.ReturnObject(swordAuraObject);

			unitData.UnitUpgraded -= OnUnitUpgrade;
			unitData.EffectAdded -= OnEffectAdded;
			unitData.EffectRemoved -= OnEffectRemoved;
			unitData.ColorChanged -= ChangeUnitColor;

		}


		public override void Attack()
		{

			base.Attack();
		}

		/// <summary>
		/// Starts the run loop only when it is not already on track 0, so a running unit keeps its
		/// animation going. It clears the night flag field directly rather than through SetNight.
		/// With speedBased true, DOTween treats time as units per second.
		/// </summary>
		public DG.Tweening.Tweener RunTo(float destinationX, float time, bool speedBased = false){

			if (animationComponent.state.GetCurrent(0)==null || animationComponent.state.GetCurrent(0).animation.name!=runAnimationName)
				animationComponent.state.SetAnimation(0, runAnimationName, true);

			if (nightTextureActive)
				nightTextureActive = false;

			var tweener = this.transform.DOMoveX(destinationX, time).SetSpeedBased(speedBased);

			return tweener;
		}

		/// <summary>
		/// Same horizontal tween as RunTo, but the current animation and night flag are left alone.
		/// </summary>
		public DG.Tweening.Tweener MoveToNewCell(float destinationX, float time, bool speedBased = false){
			
			var tweener = this.transform.DOMoveX(destinationX, time).SetSpeedBased(speedBased);

			return tweener;
		}

		/// <summary>
		/// Switches to idle at once, then to the win loop after a random 0 to 1.5 second delay, so
		/// winning units don't celebrate in lockstep.
		/// </summary>
		public void SetWin()
		{
			if (this.IsAlive()) {

				this.animationComponent.state.SetAnimation(0, idleAnimationName, true);
				Helpers.Invoke(()=>{
					this.animationComponent.state.SetAnimation(0, winAnimationName, true);
				}, UnityEngine.Random.Range(0F, 1.5F));
			}
		}

		/// <summary>
		/// Repeated calls with the same value do nothing. Clearing fear returns the unit to the
		/// idle loop.
		/// </summary>
		public void SetFear(bool value)
		{
			if (fearActive == value)
				return;

			fearActive = value;

			if (value)
				this.animationComponent.state.SetAnimation(0, fearAnimationName, true);
			else
				this.animationComponent.state.SetAnimation(0, idleAnimationName, true);
		}
		
		/// <summary>
		/// The animation is set only when it isn't already playing. SetNight is called only when
		/// the night flag differs from the requested state.
		/// </summary>
		public void SetSleep(bool enabled)
		{
			if (enabled && this.animationComponent.state.GetCurrent(0).animation.name!=sleepAnimationName) {
				this.animationComponent.state.SetAnimation(0, sleepAnimationName, true);
			}else if (!enabled && this.animationComponent.state.GetCurrent(0).animation.name!=this.idleAnimationName){
				this.animationComponent.state.SetAnimation(0, idleAnimationName, true);
			}

			if (nightTextureActive == enabled)
				return;

			this.SetNight(enabled);		
				
		}


		/// <summary>
		/// Hides the back-fire particles and moves the given mist object onto this unit's mist
		/// anchor.
		/// </summary>
		public void AttachMist(Transform mistTransform)
		{
		    ShowBackFire(false);
			mistTransform.position = mistPlaceholder.position;
		}
		
		public override int Level {
			get {
				return unitData.Level;
			}
		}

		public override int GetAttackValue()
		{
			return unitData.AttackValue;
		}
		
		public override PlayerUnitData.Color Color()
		{
			return unitData.color;
		}

		public override bool IsAlive()
		{
			return unitData.IsAlive();
		}

		public override bool CanAttack()
		{
			return unitData.CanAttack();
		}


		/// <summary>
		/// True for either petrification level.
		/// </summary>
		public bool HasPetrification()
		{
			return unitData.HasEffect (PlayerUnitEffect.PETRIFICATION_LEVEL1) 
				|| unitData.HasEffect (PlayerUnitEffect.PETRIFICATION_LEVEL2);
		}

		/// <summary>
		/// The key is chosen with level 1 checked first. With neither effect, no key is set. Sprite
		/// collection, name and position are copied from the stone overlay as it is now.
		/// </summary>
		public DescriptionParams GetPetrificationDescriptionParams()
		{
			DescriptionParams description = new DescriptionParams ();
			description.descriptionType = DescriptionParams.DescriptionType.SPRITE;

			if (unitData.HasEffect(PlayerUnitEffect.PETRIFICATION_LEVEL1)) {
				description.descriptionKey = Settings.GetEffectsDescriptions().petrificationDescriptionKey;
			}else if (unitData.HasEffect(PlayerUnitEffect.PETRIFICATION_LEVEL2)){
				description.descriptionKey = Settings.GetEffectsDescriptions().petrification2DescriptionKey;
			}
			
			description.spriteCollection = petrificationSprite.Collection;
			description.spriteName = this.petrificationSprite.CurrentSprite.name;
			description.localPosition = petrificationSprite.transform.localPosition;

			return description;
		}
		/// <summary>
		/// Starts from GetDescriptionParams, so the petrification or night adjustments are applied
		/// before the key and animation are overwritten.
		/// </summary>
		public DescriptionParams GetMatchingBlockerDescriptionParams()
		{
			DescriptionParams description = this.GetDescriptionParams ();
			description.descriptionKey = Settings.GetEffectsDescriptions ().matchingBlockerDescription.descriptionKey;
			description.animationName = this.sleepAnimationName;
			
			return description;
		}
		/// <summary>
		/// While the stone overlay is visible, the whole description is replaced by the
		/// petrification one, keeping only the base name key. Otherwise a unit in night mode is
		/// described with the sleep animation.
		/// </summary>
		public override DescriptionParams GetDescriptionParams()
		{
			DescriptionParams description = base.GetDescriptionParams ();
			if (petrificationSprite.gameObject.activeSelf) {
				string nameKey = description.descriptionNameKey;
				description = this.GetPetrificationDescriptionParams();
				description.descriptionNameKey=nameKey;
			}else if (this.nightTextureActive){
				description.animationName = this.sleepAnimationName;
			}

			return description;
		}

		/// <summary>
		/// When night is enabled while the stone overlay is visible, the overlay's material is also
		/// swapped for its night variant. Disabling night does not touch the overlay here.
		/// </summary>
		public override void SetNight (bool enabled)
		{
			base.SetNight (enabled);
			if (this.petrificationSprite.gameObject.activeSelf && enabled) {
				MeshRenderer mesh = petrificationSprite.GetComponent<MeshRenderer> ();
				mesh.sharedMaterial = RuntimeMaterials.GetNightMaterial (mesh.sharedMaterial);
			}
			
		}
		
		/// <summary>
		/// Plays the level-up effect and a score popup for the survived-unit bonus, offset one unit
		/// along z from the unit.
		/// </summary>
		public void ShowSurvivedUnitBonusFx()
		{
			ShowUpgradeFx();
			ScoresFXManager.CreateFXForMatching(this.transform.position - new Vector3(0, 0, 1), this.unitData.ScoresForSurvivedUnit, Color());
		}
		/// <summary>
		/// Tweens alpha linearly from 1 to 0 on the skeleton and on every child tk2dSprite, using a
		/// white tint. The sprite list is captured once, when the call starts.
		/// </summary>
		public void DisappearForUndo()
		{
			UnityEngine.Color color = UnityEngine.Color.white;
			tk2dSprite[] sprites = this.GetComponentsInChildren<tk2dSprite>();
			DOVirtual.Float (1F, 0F, DISAPPEAR_TIME,
				(alpha) => {
					color.a = alpha;
					animationComponent.skeleton.SetColor (color);
					for (int i=0;  i < sprites.Length; i++)
						sprites[i].color = color;
					
				}).SetEase (Ease.Linear);
		}

		/// <summary>
		/// OnUnitUpgrade(0) rebuilds skin, night state and auras first. It also shows the level-up
		/// effect, and at level 2 or above it sends a knight-creation quest event. Everything is
		/// then set to alpha 0 and faded back in.
		/// </summary>
		public void AppearForUndo()
		{
			OnUnitUpgrade (0);
			UnityEngine.Color color = UnityEngine.Color.white;
			color.a = 0F;
			animationComponent.skeleton.SetColor (color);
			MeshRenderer renderer = GetComponentInChildren<MeshRenderer> ();
			renderer.enabled = false;
			tk2dSprite[] sprites = this.GetComponentsInChildren<tk2dSprite>();
			for (int i=0;  i < sprites.Length; i++)
				sprites[i].color = color;
			// The first child MeshRenderer stays disabled while alpha is exactly 0. It is
			// re-enabled on the first nonzero step, and only then are colors written.
			DOVirtual.Float (0F, 1F, DISAPPEAR_TIME,
				(alpha) => {
					color.a = alpha;
					if (!renderer.enabled) {
						if (alpha != 0)
							renderer.enabled = true;
						else
							return;
					}
					for (int i = 0; i < sprites.Length; i++)
						sprites [i].color = color;
					
					animationComponent.skeleton.SetColor (color);
					
				}).SetEase (Ease.Linear);
		}

		public void DestroyOnMatching()
		{
			Destroy ();
		}

		/// <summary>
		/// SetNormalState reinitializes the skeleton, so night mode has to be reapplied afterwards.
		/// The flag is flipped and SetNight is called with the old value. For example, with night
		/// on, the field becomes false and SetNight(true) runs.
		/// </summary>
		private void OnUnitUpgrade(int scoresForMatching)
		{
			this.SetNormalState();

			bool nightWasEnabled = nightTextureActive;
			nightTextureActive = !nightTextureActive;
			SetNight (nightWasEnabled);
			
			UpdateAttackText();

			if (shieldAuraObject != null)
				GameObjectsPool.ReturnObject(shieldAuraObject);
			if (swordAuraObject != null)
				GameObjectsPool.ReturnObject(swordAuraObject);
			shieldAuraObject = null;
			swordAuraObject = null;


			// Auras exist only while AttackAura is positive. Level 1 gets just a sword aura.
			// Levels 2 and 3 also get a shield aura. Each aura is pooled by lowercase color name
			// and reset to its parent's origin.
			if (unitData.AttackAura > 0)
			{
				if (Level == 1)
				{
					swordAuraObject = GameObjectsPool.GetAuraObjectLevel1(unitData.color.ToString().ToLower());
					swordAuraObject.transform.parent = swordSprite.transform;
					swordAuraObject.transform.localPosition = Vector3.zero;
					swordAuraObject.transform.localScale = Vector3.one;
					swordAuraObject.transform.localRotation = Quaternion.identity;
				}
				else if (Level == 2)
				{
					GameObjectsPool.GetAuraObjectsLevel2(out swordAuraObject, out shieldAuraObject, unitData.color.ToString().ToLower());
					swordAuraObject.transform.parent = swordSprite.transform;
					swordAuraObject.transform.localPosition = Vector3.zero;
					swordAuraObject.transform.localScale = Vector3.one;
					swordAuraObject.transform.localRotation = Quaternion.identity;

					shieldAuraObject.transform.parent = auraShieldPlaceholder;
					shieldAuraObject.transform.localPosition = Vector3.zero;
					shieldAuraObject.transform.localScale = Vector3.one;
					shieldAuraObject.transform.localRotation = Quaternion.identity;
				}
				else if (Level == 3)
				{
					GameObjectsPool.GetAuraObjectsLevel3(out swordAuraObject, out shieldAuraObject, unitData.color.ToString().ToLower());
					swordAuraObject.transform.parent = swordSprite.transform;
					swordAuraObject.transform.localPosition = Vector3.zero;
					swordAuraObject.transform.localScale = Vector3.one;
					swordAuraObject.transform.localRotation = Quaternion.identity;

					shieldAuraObject.transform.parent = auraShieldPlaceholder;
					shieldAuraObject.transform.localPosition = Vector3.zero;
					shieldAuraObject.transform.localScale = Vector3.one;
					shieldAuraObject.transform.localRotation = Quaternion.identity;
				}
			}

			// Reapplying the stored help state updates the badge to the new attack value.
			ShowUpgradeFx();
			ToggleHelp(showHelp);
			
			// Zero means no score popup, as used by ChangeUnitColor and AppearForUndo.
			if (scoresForMatching != 0)
				ScoresFXManager.CreateFXForMatching(transform.position - new Vector3(0, 0, 1), scoresForMatching, Color());

			// Each call reports one knight with the unit's current color and level. Level-1 units
			// are never reported.
			if (Level >= 2) {
				questsEventSender.NotifyObservers (
					QuestEventType.CREATE_KNIGHTS, 
					new Dictionary<QuestEventParam, object>{
						{ QuestEventParam.KNIGHTS_COLOR, Color() },
						{ QuestEventParam.KNIGHTS_LEVEL, Level },
						{ QuestEventParam.KNIGHTS_NUM, 1 }
					}
				);
			}
		}

		/// <summary>
		/// Places a pooled level-up effect at the anchor and returns it to the pool once
		/// UpgradeFxDuration has passed. While that value is 0, it is read from this effect's
		/// ParticleSystem.
		/// </summary>
		private void ShowUpgradeFx()
		{
			GameObject fxObject = GameObjectsPool.GetLevelUpFx();
			fxObject.transform.position = lvlUpPlaceholder.transform.position;

			if (UpgradeFxDuration == 0) {
				UpgradeFxDuration = fxObject.GetComponent<ParticleSystem> ().duration;
			}

			Helpers.Invoke (() => {
				GameObjectsPool.ReturnObject (fxObject);
			}, UpgradeFxDuration);
		}

		/// <summary>
		/// Builds the skin name from level prefix and color, e.g. level 3 and GREEN give
		/// "03_green". A level outside 1 to 3 leaves the prefix empty. An unlisted color throws.
		/// </summary>
		private void SetNormalState() 
		{
			string skin = string.Empty;

			if (unitData.Level == 1)
			{
				skin = LEVEL1_PREFIX;
			}
			else if (unitData.Level == 2)
			{
				skin = LEVEL2_PREFIX;
				this.animationComponent.skeletonDataAsset = this.skeletonLevel2;
			}
			else if (unitData.Level == 3 ){
			
				skin = LEVEL3_PREFIX;
				this.animationComponent.skeletonDataAsset = this.skeletonLevel3;
			}

			switch (unitData.color)
			{
				case Game.Base.Units.PlayerUnitData.Color.BLUE:
					skin += SKIN_BLUE;
					break;
				case Game.Base.Units.PlayerUnitData.Color.RED:
					skin += SKIN_RED;
					break;
				case Game.Base.Units.PlayerUnitData.Color.GREEN:
					skin += SKIN_GREEN;
					break;
				case Game.Base.Units.PlayerUnitData.Color.YELLOW:
					skin += SKIN_YELLOW;
					break;
				case Game.Base.Units.PlayerUnitData.Color.PURPLE:
					skin += SKIN_PURPLE;
					break;
				default:
					throw new Exception("Unit color not setted up");
			}
			
			swordSprite.SetSprite(string.Format(WEAPON_NAME_TEMPLATE, unitData.color.ToString().ToLower(), unitData.Level));

			// Initialize(true) rebuilds the skeleton with the new skin and data asset, so the
			// animation must be set again below.
			animationComponent.initialSkinName = skin;
			animationComponent.Initialize(true);

			// The night pose takes priority over fear, and fear over idle. fearActive is cleared
			// first because SetFear returns early when the value is unchanged.
			if (nightTextureActive)
				this.animationComponent.state.SetAnimation(0, sleepAnimationName, true);
			else if (fearActive){
				fearActive = false;
				SetFear (true);
			}
			else
				this.animationComponent.state.SetAnimation(0, idleAnimationName, true);
		}


	
		/// <summary>
		/// Only level-1 petrification is handled when an effect is added. Initialize handles a
		/// level-2 effect that is already present.
		/// </summary>
		private void OnEffectAdded(PlayerUnitEffect effect){
			switch (effect) {
			case PlayerUnitEffect.PETRIFICATION_LEVEL1:
				this.SetPetrificationLevel1 (true);
				break;
			}
		}
		
		private void OnEffectRemoved(PlayerUnitEffect effect)
		{
			switch (effect) {
			case PlayerUnitEffect.PETRIFICATION_LEVEL1:
				this.SetPetrificationLevel1 (false);
				break;
			case PlayerUnitEffect.PETRIFICATION_LEVEL2:
				this.SetPetrificationLevel2 (false);
				break;
			}
		}
		
		/// <summary>
		/// On enable, the stone sprite named from color, level and effect value replaces the
		/// skeleton. If night is on, the flag is cleared and SetNight(true) runs, so the
		/// now-visible stone gets the night material.
		/// </summary>
		private void SetPetrificationLevel1(bool enabled)
		{
			if (enabled) {

				bool wasPetrificated = petrificationSprite.gameObject.activeSelf;
				string stoneSpriteName = string.Format (STONE_NAME_TEMPLATE, unitData.color.ToString ().ToLower (), unitData.Level, (int)PlayerUnitEffect.PETRIFICATION_LEVEL1);
				
				petrificationSprite.gameObject.SetActive (true);

				this.petrificationSprite.SetSprite (stoneSpriteName);
				this.animationComponent.gameObject.SetActive (false);



				if (nightTextureActive) {
					nightTextureActive = false;
					SetNight (true);
				}
				// If a stone was already showing, e.g. when level 2 drops to level 1, the parked
				// removal effect is played. It is returned to the pool when its animation
				// completes, and a fresh light effect is parked in its place.
				if (wasPetrificated) {
					Spine.Unity.SkeletonAnimation stoneEffectAnimation = stoneEffect.GetComponentInChildren<Spine.Unity.SkeletonAnimation> ();
					stoneEffect.SetActive (true);
					GameObject stoneEffectTmpRef = stoneEffect;
					Spine.AnimationState.CompleteDelegate completeDelegate = null;
					completeDelegate = (Spine.AnimationState state, int trackIndex, int loopCount) => {
						stoneEffectAnimation.state.Complete -= completeDelegate;
						GameObjectsPool.ReturnObject (stoneEffectTmpRef);
					}; 
					stoneEffectAnimation.state.Complete += completeDelegate;
					stoneEffect = GameObjectsPool.GetLightStoneRemoveEffect ();
					stoneEffect.SetActive (false);
					stoneEffect.transform.parent = base.transform;
					stoneEffect.transform.localPosition = Vector3.zero;
				} else {
					stoneEffect = GameObjectsPool.GetLightStoneRemoveEffect ();
					stoneEffect.SetActive (false);
					stoneEffect.transform.parent = base.transform;
					stoneEffect.transform.localPosition = Vector3.zero;
				}
			} else {

				petrificationSprite.gameObject.SetActive (false);
				this.animationComponent.gameObject.SetActive (true);

				stoneEffect.SetActive (true);
				Spine.Unity.SkeletonAnimation stoneEffectAnimation = stoneEffect.GetComponentInChildren<Spine.Unity.SkeletonAnimation> ();
				
				
				Spine.AnimationState.CompleteDelegate completeDelegate = null;
				completeDelegate = (Spine.AnimationState state, int trackIndex, int loopCount) => {
					stoneEffectAnimation.state.Complete -= completeDelegate;
					GameObjectsPool.ReturnObject (stoneEffectAnimation.gameObject);
				}; 
				stoneEffectAnimation.state.Complete += completeDelegate;
			}
		}
		
		/// <summary>
		/// A heavy removal effect is parked only when none exists yet. Removing level 2 re-enters
		/// level 1. Because the stone is still visible, that plays the parked effect and parks a
		/// light one.
		/// </summary>
		private void SetPetrificationLevel2(bool enabled)
		{
			if (enabled) {
				if (stoneEffect == null) {
					stoneEffect = GameObjectsPool.GetHeavyStoneRemoveEffect ();
					stoneEffect.SetActive (false);
					stoneEffect.transform.parent = base.transform;
					stoneEffect.transform.localPosition = Vector3.zero;
				}
				string stoneSpriteName = string.Format (STONE_NAME_TEMPLATE, unitData.color.ToString ().ToLower (), unitData.Level, (int)PlayerUnitEffect.PETRIFICATION_LEVEL2);
				petrificationSprite.gameObject.SetActive (true);
				this.petrificationSprite.SetSprite (stoneSpriteName);
				this.animationComponent.gameObject.SetActive (false);
			} else {
				SetPetrificationLevel1(true);
			}
		}
		
		private void UpdateAttackText () {
			this.attackText.text = this.GetAttackValue().ToString();
		}

		/// <summary>
		/// A cleanse hides the stone without playing the removal effect, then shows the level-up
		/// effect whether or not the unit was petrified.
		/// </summary>
		private void OnEffectsCleansed()
		{
			if (petrificationSprite.gameObject.activeSelf) {
				petrificationSprite.gameObject.SetActive (false);
				this.animationComponent.gameObject.SetActive (true);
			}
			ShowUpgradeFx();
		}
	}
}
