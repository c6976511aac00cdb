/*
 * Plain wall enemy data. Score comes from the wall settings, and attack is the configured attack
 * plus additionalDamage minus damage taken.
 */
using System;
using Game.Base.Configs;

namespace Game.Base.Units
{
	[Serializable]
	public class WallUnitData : UnitData
	{
		private UnitSettings unitSettings;
		public int additionalDamage = 0;

		public WallUnitData ()
		{
			unitSettings = Settings.GetWallUnitSettings ();
		}

		public override int Scores {
			get { return unitSettings.scores; }
		}

		public override int AttackValue {
			get { return unitSettings.attackValue + additionalDamage - damageTaken; }
		}
	}
}
