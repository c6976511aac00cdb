/*
 * Data for a wall enemy that can carry a color. It uses the shared wall settings, and any color
 * other than NONE scores scoresForColorWall instead of the plain wall score.
 */
using System;
using Game.Base.Configs;

namespace Game.Base.Units
{
	[Serializable]
	public class ColorWallUnitData : UnitData
	{
		public int additionalDamage = 0;
		public PlayerUnitData.Color wallColor;
		private WallUnitSettings unitSettings;

		/// <summary>
		/// wallColor stays NONE, the enum's zero value, until it is assigned.
		/// </summary>
		public ColorWallUnitData ()
		{
			unitSettings = Settings.GetWallUnitSettings ();
		}

		public ColorWallUnitData (PlayerUnitData.Color color)
		{
			wallColor = color;
			unitSettings = Settings.GetWallUnitSettings ();
		}

		public override int Scores {
			get {
				if (wallColor != PlayerUnitData.Color.NONE) {
					return unitSettings.scoresForColorWall;
				}
				return unitSettings.scores;
			}
		}

		/// <summary>
		/// For example, settings attack 3, additionalDamage 1 and damageTaken 2 give 2.
		/// </summary>
		public override int AttackValue {
			get { return unitSettings.attackValue + additionalDamage - damageTaken; }
		}
	}	
}
