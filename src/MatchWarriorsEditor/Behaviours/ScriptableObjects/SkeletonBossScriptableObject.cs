/*
 * Editor container exposing a SkeletonBossUnitData as its unit data, with no change tracking, so
 * it never raises DataChanged.
 */
using Game.Base.Units;

namespace MatchWarriorsEditor.Behaviours.ScriptableObjects
{
    class SkeletonBossScriptableObject : ScriptableInspectorContainerBase
    {
        public SkeletonBossUnitData unitData;

        public override UnitData ContainerUnitData
        {
            get
            {
                return this.unitData;
            }
        }
    }
}
