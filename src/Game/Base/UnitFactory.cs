/*
 * Turns unit data into unit game objects. It picks a prefab path by the data's runtime type, loads
 * that prefab with Resources.Load, instantiates a copy and passes the data to the copy's
 * Initialize. Player data yields either a move-blocker or a knight. Enemy data is matched through
 * an ordered chain of type checks, and any type not in the chain produces null.
 */
using Game.Base.Units;
using Game.Behaviour;
using UnityEngine;

namespace Game.Base
{
	public static class UnitFactory
	{
		/// <summary>
		/// Paths are relative to a Resources folder, as Resources.Load expects.
		/// </summary>
		private const string MOVE_BLOCKER_UNIT = "Prefabs/Units/MoveBlocker";
		private const string KNIGHT_PREFAB = "Prefabs/Units/PlayerUnitKnight";

		private const string ENEMY_UNIT_SIMPLE = "Prefabs/Units/EnemyUnitSimple";
		private const string ENEMY_UNIT_WALL = "Prefabs/Units/EnemyUnitWall";
		/// <summary>
		/// MightyUnitData is mapped to the Ogre prefab at this path.
		/// </summary>
		private const string ENEMY_UNIT_MIGHTY = "Prefabs/Units/EnemyUnitOgre";
		private const string ENEMY_UNIT_SKELETON = "Prefabs/Units/EnemyUnitSkeleton";
		private const string ENEMY_UNIT_NECROMANCER = "Prefabs/Units/EnemyUnitNecromancer";
		private const string ENEMY_UNIT_COLOR_WALL = "Prefabs/Units/EnemyUnitColorWall";
		private const string ENEMY_UNIT_WIZARD = "Prefabs/Units/EnemyUnitWizard";

		private const string ENEMY_UNIT_SKELETON_BOSS = "Prefabs/Units/EnemyUnitSkeletonBoss";
		private const string ENEMY_UNIT_OGRE_BOSS = "Prefabs/Units/EnemyUnitOgreBoss";
		private const string ENEMY_UNIT_ORC_BOSS = "Prefabs/Units/EnemyUnitOrcBoss";

		public static PlayerFieldUnitBase CreatePlayerUnit (PlayerUnitData unitData, bool nightUnit)
		{
			PlayerFieldUnitBase playerUnit = null;
			// Checked before the knight branch because MoveBlockerUnitData derives from
			// PlayerUnitData; nightUnit has no effect on blockers.
			if (unitData is MoveBlockerUnitData) {	
				MoveBlockerPlayerUnit blockerUnitPrefab =
					Resources.Load (MOVE_BLOCKER_UNIT, typeof(MoveBlockerPlayerUnit)) as MoveBlockerPlayerUnit;
				MoveBlockerPlayerUnit blocker = Object.Instantiate (blockerUnitPrefab) as MoveBlockerPlayerUnit;
				blocker.Initialize ((MoveBlockerUnitData)unitData);
				playerUnit = blocker;
			} else {
				PlayerUnit playerUnitPrefab = Resources.Load (KNIGHT_PREFAB, typeof(PlayerUnit)) as PlayerUnit;
				PlayerUnit unit = Object.Instantiate (playerUnitPrefab) as PlayerUnit;
				unit.Initialize (unitData);
				// Only knight units receive the night flag.
				unit.SetSleep (nightUnit);
				playerUnit = unit;
			}
			return playerUnit;
		}

		public static EnemyUnit CreateEnemyUnit (UnitData unitData)
		{
			EnemyUnit unitPrefab;
			// Order matters. OrcBossUnitData derives from SimpleEnemyUnitData, OgreBossUnitData
			// from MightyUnitData, and SkeletonBossUnitData from UndeadUnitData. Each boss check
			// must therefore come before its base, or boss data would get the regular prefab.
			if (unitData is OrcBossUnitData) {
				unitPrefab = Resources.Load (ENEMY_UNIT_ORC_BOSS, typeof(OrcBossUnit)) as OrcBossUnit;
			} else if (unitData is OgreBossUnitData) {
				unitPrefab = Resources.Load (ENEMY_UNIT_OGRE_BOSS, typeof(OgreBossUnit)) as OgreBossUnit;
			} else if (unitData is SkeletonBossUnitData) {
				unitPrefab = Resources.Load (ENEMY_UNIT_SKELETON_BOSS, typeof(SkeletonUnitBoss)) as SkeletonUnitBoss;
			} else if (unitData is SimpleEnemyUnitData) {
				unitPrefab = Resources.Load (ENEMY_UNIT_SIMPLE, typeof(EnemyUnit)) as EnemyUnit;
			} else if (unitData is WallUnitData) {
				unitPrefab = Resources.Load (ENEMY_UNIT_WALL, typeof(WallUnit)) as WallUnit;
			} else if (unitData is MightyUnitData) {
				unitPrefab = Resources.Load (ENEMY_UNIT_MIGHTY, typeof(MightyEnemyUnit)) as MightyEnemyUnit;
			} else if (unitData is UndeadUnitData) {
				unitPrefab = Resources.Load (ENEMY_UNIT_SKELETON, typeof(UndeadUnit)) as UndeadUnit;
			} else if (unitData is NecromancerUnitData) {
				unitPrefab = Resources.Load (ENEMY_UNIT_NECROMANCER, typeof(NecromancerUnit)) as NecromancerUnit;
			} else if (unitData is ColorWallUnitData) {
				unitPrefab = Resources.Load (ENEMY_UNIT_COLOR_WALL, typeof(ColorWallUnit)) as ColorWallUnit;
			} else if (unitData is WizardUnitData) {
				unitPrefab = Resources.Load (ENEMY_UNIT_WIZARD, typeof(WizardUnit)) as WizardUnit;
			} else {
				Debug.LogError ("Unit not implemented ");
				return null;
			}
			// Initialize runs on the new instance, so the loaded prefab itself is never given
			// data.
			EnemyUnit unit = Object.Instantiate (unitPrefab) as EnemyUnit;
			unit.Initialize (unitData);
			return unit;
		}
	}
}
