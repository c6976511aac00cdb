/*
 * A player-side field piece that only blocks: it takes no damage, cannot attack, reports itself
 * not alive, and has level 0, no color and an attack value of 0.
 */
using Game.Base;
using Game.Base.Confgis;
using Game.Base.Units;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Behaviour
{
	class MoveBlockerPlayerUnit : PlayerFieldUnitBase
	{
		public override void TakeDamage(int value)
		{

		}

		/// <summary>
		/// Accepts its data but stores nothing from it.
		/// </summary>
		public void Initialize(MoveBlockerUnitData moveBlockerUnitData)
		{
			
		}

	    protected override string UnitNameKey { get { return Settings.GetMoveBlockerSettings().unitNameKey; } }
	    protected override string DescriptionKey { get { return Settings.GetMoveBlockerSettings().unitDescriptionKey; } } 
        public override int Level { get { return 0; } }
        public override PlayerUnitData.Color Color () { return PlayerUnitData.Color.NONE; }
        public override bool CanAttack() { return false; }
        public override bool IsAlive() { return false; }
        public override int GetAttackValue() { return 0; }

        /// <summary>
        /// Deactivates each direct child as the object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            for(int i = 0; i < transform.childCount; ++i)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
	}
}
