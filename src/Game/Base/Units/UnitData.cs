/*
 * Base for all unit data. Damage accumulates in damageTaken, each subclass derives AttackValue
 * from it, and a unit counts as alive while its attack is above 0.
 */
using System;

namespace Game.Base.Units
{
	[Serializable]
	public abstract class UnitData : SerializableObject
	{
		private Action<UnitData> UnitKilled;
		protected int damageTaken;

		public abstract int AttackValue { get; }
		public abstract int Scores { get; }

		public virtual void TakeDamage (int damage)
		{
			damageTaken += damage;
			// For example, attack 3 with 3 damage taken gives 0, so the handlers run once and are
			// then cleared, and further hits on a dead unit notify no one.
			if (AttackValue < 1) {
				if (UnitKilled != null){					
					UnitKilled (this);
				}
				UnitKilled = null;
			}
		}

		public bool IsAlive ()
		{
			return AttackValue > 0;
		}

		public void AddKilledHandler (Action<UnitData> handler)
		{
			UnitKilled += handler;
		}
	}
}
