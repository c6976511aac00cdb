/*
 * Wizard enemy data with a color, red by default, and a list of protected cells. The color selects
 * which magic wall cell type belongs to the wizard. Score and attack come from the wizard
 * settings, and attack drops as damage is taken.
 */
using System;
using System.Collections.Generic;
using Game.Base.Configs;
using UnityEngine;

namespace Game.Base.Units
{
	[Serializable]
	public class WizardUnitData : UnitData
	{
		/// <summary>
		/// No initializer, so this stays null until assigned.
		/// </summary>
		public List<CellIndex> protectedCells;
		public int additionalDamage = 0;
		public PlayerUnitData.Color color = PlayerUnitData.Color.RED;
		private WizardUnitSettings unitSettings;

		public WizardUnitData ()
		{
			unitSettings = Settings.GetWizardSettings ();
		}

		/// <summary>
		/// Each named color maps to its matching magic wall type. NONE logs an error and yields
		/// CellType.NONE.
		/// </summary>
		public CellType MagicWallType {
			get {
				switch (color) {
					case PlayerUnitData.Color.NONE:
					Debug.LogError ("wizard color not setted up");
					return CellType.NONE;
					case PlayerUnitData.Color.BLUE:
					return CellType.MAGIC_WALL_BLUE;
					case PlayerUnitData.Color.RED:
					return CellType.MAGIC_WALL_RED;
					case PlayerUnitData.Color.GREEN:
					return CellType.MAGIC_WALL_GREEN;
					case PlayerUnitData.Color.YELLOW:
					return CellType.MAGIC_WALL_YELLOW;
					case PlayerUnitData.Color.PURPLE:
					return CellType.MAGIC_WALL_PURPLE;
				}
				// Reached only for values outside the named enum members, such as a cast integer.
				Debug.LogError ("unknown unit color");
				return CellType.NONE;
			}
		}

		public override int Scores {
			get {
				return unitSettings.scores;
			}
		}

		/// <summary>
		/// For example, settings attack 4, additionalDamage 1 and damageTaken 3 give 2.
		/// </summary>
		public override int AttackValue {
			get {
				return unitSettings.attackValue + additionalDamage - damageTaken;
			}
		}
	}
}
