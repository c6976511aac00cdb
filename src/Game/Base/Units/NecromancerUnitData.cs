/*
 * Necromancer enemy data. Settings are loaded once at construction. Attack is the configured
 * attack plus additionalDamage minus damage taken, and the score is the configured score.
 */
using System;
using Game.Base.Configs;

namespace Game.Base.Units
{
	[Serializable]
	public class NecromancerUnitData : UnitData
	{
		public int additionalDamage;	
		private NecromancerUnitSettings unitSettings;

		public NecromancerUnitData ()
		{
			unitSettings = Settings.GetNecromancerSettings ();
		}

		public override int AttackValue {
			get { return unitSettings.attackValue + additionalDamage - damageTaken; }
		}

		public override int Scores {
			get { return unitSettings.scores; }
		}
	}
}
