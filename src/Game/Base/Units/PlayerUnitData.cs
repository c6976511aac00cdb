/*
 * Data for a player unit: its color, a level from 1 to 3, an attack aura added on top of the
 * level's base attack, and a set of effect flags. Attack is the level's configured attack plus
 * aura minus damage, and scores come from game settings by level. Events report color changes,
 * upgrades and effect changes. Petrification blocks both moving and attacking, and removing the
 * level 2 stage steps it down to level 1.
 */
using System;
using Game.Base.Configs;
using UnityEngine;

namespace Game.Base.Units
{
	public class PlayerUnitData : UnitData
	{
		/// <summary>
		/// NONE is 0, so an unassigned color reads as NONE.
		/// </summary>
		public enum Color
		{
			NONE = 0,
			BLUE = 1,
			RED = 2,
			GREEN = 3,
			YELLOW = 4,
			PURPLE = 5
		}

		/// <summary>
		/// Expected to be 1 to 3; any other value gives 0 attack, and 0 scores with an error
		/// logged.
		/// </summary>
		private int level;
		private int attackAura;
		/// <summary>
		/// Used as bit flags, combined with OR and cleared with AND NOT.
		/// </summary>
		private PlayerUnitEffect unitEffects;
		/// <summary>
		/// Set through SetRemovedAsBonus; while true, CanAttack returns false.
		/// </summary>
		private bool removedAsBonus = false;

		public PlayerUnitData (Color color, int level = 1, int attackAura = 0)
		{
			this.level = level;
			this.color = color;
			ColorChanged = null;
			this.attackAura = attackAura;
		}

		public Color color { get; set; }

		public int AttackAura {
			get { return attackAura; }
		}

		public event Action<Color> ColorChanged;
		public event UnitUpgradedDelegate UnitUpgraded;

		public int Level {
			get { return level; }
		}

		/// <summary>
		/// For example, at level 2 with attackLevel2 4, aura 1 and damage 2, the attack is 3.
		/// </summary>
		public override int AttackValue {
			get {
				int baseAttackValue = GetAttackForCurrentLevel ();
				baseAttackValue += attackAura - damageTaken;
				return baseAttackValue;
			}
		}

		public override int Scores {
			get {				
				switch (level) {
					case 1:
					return ConfigLoader.GetGameSettingsConfig ().scoresForMatchingLevelOne;
					case 2:
					return ConfigLoader.GetGameSettingsConfig ().scoresForMatchingLevelTwo;
					case 3:
					return ConfigLoader.GetGameSettingsConfig ().scoresForMatchingLevelThree;
				}
				Debug.LogError ("incorrect unit level " + level);
				return 0;
			}
		}

		public int ScoresForSurvivedUnit {
			get {	
				switch (level) {
					case 1:
					return ConfigLoader.GetGameSettingsConfig ().scoresPerSurvivedUnitLevelOne;
					case 2:
					return ConfigLoader.GetGameSettingsConfig ().scoresPerSurvivedUnitLevelTwo;
					case 3:
					return ConfigLoader.GetGameSettingsConfig ().scoresPerSurvivedUnitLevelThree;
				}
				Debug.LogError ("incorrect unit level " + level);
				return 0;
			}
		}

		public virtual bool HasEffect (PlayerUnitEffect effect)
		{
			// True only when every bit of effect is set, so asking for a combination of flags
			// needs all of them.
			return (unitEffects & effect) == effect;
		}

		public event Action<PlayerUnitEffect> EffectAdded;
		public event Action<PlayerUnitEffect> EffectRemoved;
		public event Action EffectsCleansed;

		public virtual void AddEffect (PlayerUnitEffect effect)
		{
			unitEffects |= effect;
			if (EffectAdded != null) {
				EffectAdded (effect);
			}
		}

		/// <summary>
		/// The level stops at maxLevel, but UnitUpgraded is raised with 0 scores even when the
		/// level did not change.
		/// </summary>
		public void UpgradeUnit ()
		{
			if (level < Settings.GetPlayerSettings ().maxLevel) {
				level++;
			}
			if (UnitUpgraded != null) {
				UnitUpgraded (0);
			}
		}

		/// <summary>
		/// With attackLevel2 4 and attackLevel3 8: a sum of 10 gives level 3 and aura 2; a sum of 5
		/// gives level 2 and aura 1; a sum of 3 leaves the level unchanged and sets aura to 3.
		/// </summary>
		public void UpgradeUnit (int attackSumm, int scoresForMatching)
		{
			PlayerUnitSettings unitSettings = Settings.GetPlayerSettings ();
			if (attackSumm >= unitSettings.attackLevel3) {
				level = 3;
				attackAura = attackSumm - unitSettings.attackLevel3;
			} else if (attackSumm >= unitSettings.attackLevel2) {
				level = 2;
				attackAura = attackSumm - unitSettings.attackLevel2;
			} else {
				attackAura = attackSumm;
			}
			if (UnitUpgraded != null) {
				UnitUpgraded (scoresForMatching);
			}
		}

		/// <summary>
		/// Removes one stage: level 1 is checked first; otherwise level 2 is removed, and
		/// RemoveEffect then steps it down to level 1.
		/// </summary>
		public void RemovePetrification ()
		{
			if (HasEffect (PlayerUnitEffect.PETRIFICATION_LEVEL1)) {
				RemoveEffect (PlayerUnitEffect.PETRIFICATION_LEVEL1);
			} else if (HasEffect (PlayerUnitEffect.PETRIFICATION_LEVEL2)) {
				RemoveEffect (PlayerUnitEffect.PETRIFICATION_LEVEL2);
			}
		}

		public virtual bool CanMove ()
		{
			return !HasEffect (PlayerUnitEffect.PETRIFICATION_LEVEL1)
			&& !HasEffect (PlayerUnitEffect.PETRIFICATION_LEVEL2);
		}

		public void ChangeColor (Color newColor)
		{
			// Only raises the event; the color property itself is not changed here.
			if (ColorChanged != null)
				ColorChanged (newColor);
		}

		public virtual bool CanAttack ()
		{
			return !HasEffect (PlayerUnitEffect.PETRIFICATION_LEVEL1)
			       && !HasEffect (PlayerUnitEffect.PETRIFICATION_LEVEL2) && IsAlive () && !removedAsBonus;
		}

		/// <summary>
		/// Effects the unit lacks are ignored, and no event is raised for them.
		/// </summary>
		public void RemoveEffect (PlayerUnitEffect effect)
		{
			if (!HasEffect (effect)) {
				return;
			}
			unitEffects = unitEffects & ~effect;
			if (EffectRemoved != null) {
				EffectRemoved (effect);
			}
			// EffectRemoved has already fired at this point, so handlers see the state without
			// petrification before level 1 is added back.
			if (effect == PlayerUnitEffect.PETRIFICATION_LEVEL2) {
				unitEffects |= PlayerUnitEffect.PETRIFICATION_LEVEL1;
			}
		}

		public void SetRemovedAsBonus (bool value = true)
		{
			removedAsBonus = value;
		}

		/// <summary>
		/// Clears one petrification stage outright, with no step-down and no EffectRemoved event;
		/// EffectsCleansed is raised even when nothing was cleared.
		/// </summary>
		public void CleanseEffects ()
		{
			if (HasEffect (PlayerUnitEffect.PETRIFICATION_LEVEL1)) {
				unitEffects &= ~PlayerUnitEffect.PETRIFICATION_LEVEL1;
			} else if (HasEffect (PlayerUnitEffect.PETRIFICATION_LEVEL2)) {
				unitEffects &= ~PlayerUnitEffect.PETRIFICATION_LEVEL2;
			}
			if (EffectsCleansed != null) {
				EffectsCleansed ();
			}
		}

		private int GetAttackForCurrentLevel ()
		{
			int levelAttackValue = 0;
			if (level == 1) {
				levelAttackValue = Settings.GetPlayerSettings ().attackLevel1;
			} else if (level == 2) {
				levelAttackValue = Settings.GetPlayerSettings ().attackLevel2;
			} else if (level == 3) {
				levelAttackValue = Settings.GetPlayerSettings ().attackLevel3;
			}
			return levelAttackValue;
		}

		/// <summary>
		/// Receives the matching score; the single-step UpgradeUnit always passes 0.
		/// </summary>
		public delegate void UnitUpgradedDelegate (int scoresForMatching);
	}
}
