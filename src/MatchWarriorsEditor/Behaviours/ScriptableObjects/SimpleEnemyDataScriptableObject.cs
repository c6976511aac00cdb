/*
 * Editor container exposing a SimpleEnemyUnitData as its unit data, with no change tracking, so it
 * never raises DataChanged.
 */
using Game.Base.Units;

namespace MatchWarriorsEditor.Behaviours.ScriptableObjects
{
    class SimpleEnemyDataScriptableObject : ScriptableInspectorContainerBase
    {
        public SimpleEnemyUnitData unitData;

        public override UnitData ContainerUnitData
        {
            get
            {
                return this.unitData;
            }
        }
    }
}
