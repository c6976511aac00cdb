/*
 * Abstract base for player-side field units that adds a level, an attack check, a stored active
 * flag and a help toggle that does nothing by default.
 */
using Game.Base;
using Game.Base.Units;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Behaviour
{
	public abstract class PlayerFieldUnitBase : Unit
	{
		public abstract int Level { get; }

		private bool active;
		public bool Active { get { return active; } set { active = value; } }
		public abstract bool CanAttack();

	    public virtual void ToggleHelp(bool active)
        {
            
        }
	}
}
