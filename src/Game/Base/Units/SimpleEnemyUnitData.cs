/*
 * Basic enemy data tagged with an EnemyUnitType. Score and attack come from the base enemy
 * settings, and attack drops as damage accumulates.
 */
using System;
using Game.Base.Configs;

namespace Game.Base.Units
{
	[Serializable]
	public class SimpleEnemyUnitData : UnitData
	{
		public int additionalDamage;
		private EnemyUnitType unitType;
		private UnitSettings unitSettings;

		/// <summary>
		/// unitType keeps its enum default here.
		/// </summary>
		public SimpleEnemyUnitData ()
		{
			unitSettings = Settings.GetBaseEnemyUnitSettings ();
		}

		public SimpleEnemyUnitData (EnemyUnitType unitType)
		{
			this.unitType = unitType;
			unitSettings = Settings.GetBaseEnemyUnitSettings ();
		}

		public EnemyUnitType UnitType {
			get { return unitType; }
		}

		public override int Scores {
			get { return unitSettings.scores; }
		}

		/// <summary>
		/// For example, settings attack 2, additionalDamage 0 and damageTaken 1 give 1.
		/// </summary>
		public override int AttackValue {
			get { return unitSettings.attackValue + additionalDamage - damageTaken; }
		}
	}
}
