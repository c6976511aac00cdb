/*
 * Ogre boss variant of the mighty enemy, with fixed name and description keys and no movement
 * after attacking.
 */
using Game.Base;
using Game.Base.Confgis;
using Game.Base.Units;
using Spine.Unity;
using UnityEngine;

namespace Game.Behaviour
{
	public class OgreBossUnit : MightyEnemyUnit
	{
		private const string DESCRIPTION_KEY = "ogre_boss_description";
		private const string NAME_KEY = "ogre_boss_name";

		protected override string DescriptionKey { get { return DESCRIPTION_KEY; } }
        protected override string UnitNameKey { get { return NAME_KEY; } }

        public override bool CanMoveAfterAttack() {
			return false;
		}

		public override void Initialize (Game.Base.Units.UnitData unitData)
		{
			base.Initialize (unitData);
			// Runs after base.Initialize, so a NONE-colored base setup that restores the tutorial
			// flag cannot clear the boss's own tutorial.
			if(global::Game.Base.Configs.PlayerParams.IsUnitTutorialAvailable<OgreBossUnit>(this)) {
				TutorialMain.Instance.EnemyUnitTutorialActive = true;
				TutorialNeeded = true;
			}
		}
	}
}
