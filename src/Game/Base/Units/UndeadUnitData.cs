/*
 * Skeleton enemy data with an immortality flag. SetImmortal raises ImmortalChanged only when the
 * value actually changes, and Revive brings attack back to full by clearing damage.
 */
using System;
using Game.Base.Configs;

namespace Game.Base.Units
{
	[Serializable]
	public class UndeadUnitData : UnitData
	{
		public int additionalDamage;
		private SkeletonUnitSettings unitSettings;
		/// <summary>
		/// Backs Immortal; false until SetImmortal(true) is called.
		/// </summary>
		private bool hasNecromancer = false;

		public UndeadUnitData ()
		{
			unitSettings = Settings.GetSkeletonSettings ();
		}

		public event Action<bool> ImmortalChanged;

		public override int Scores { 
			get { return unitSettings.scores; }
		}

		public bool Immortal { 
			get{ return hasNecromancer; }
		}

		public override int AttackValue {
			get { return unitSettings.attackValue + additionalDamage - damageTaken; }
		}

		/// <summary>
		/// TakeDamage clears the kill handlers once the unit dies, so a revived unit only reports a
		/// later death if a new handler is added.
		/// </summary>
		public void Revive ()
		{
			damageTaken = 0;
		}

		public void SetImmortal (bool value)
		{
			if (hasNecromancer == value) {
				return;
			}
			hasNecromancer = value;
			if (ImmortalChanged != null) {
				ImmortalChanged (value);
			}
		}
	}
}
