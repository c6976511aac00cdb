/*
 * Data for a mighty enemy with an optional color. Attack and score come from the mighty settings,
 * and a colored unit scores scoresForColorUnit.
 */
using System;
using Game.Base.Configs;

namespace Game.Base.Units
{
	[Serializable]
	public class MightyUnitData : UnitData
	{
		public int additionalDamage = 0;
		public PlayerUnitData.Color color;
		private MightyUnitSettings unitSettings;

		public MightyUnitData ()
		{
			// At construction color still holds its default NONE, so the settings are loaded for
			// every instance.
			if (color == PlayerUnitData.Color.NONE) {
				unitSettings = Settings.GetMightyUnitSettings ();		
			}
		}

		public override int AttackValue {
			get { return unitSettings.attackValue + additionalDamage - damageTaken; }
		}

		public override int Scores {
			get {
				if (color != PlayerUnitData.Color.NONE) {
					return unitSettings.scoresForColorUnit;
				}
				return unitSettings.scores;
			}
		}
	}	
}
