/*
 * Editor container exposing an OrcBossUnitData as its unit data, with no change tracking.
 */
using Game.Base.Units;

namespace MatchWarriorsEditor.Behaviours.ScriptableObjects
{
    public class OrcBossScriptableObject : ScriptableInspectorContainerBase
    {
        public OrcBossUnitData unitData;

        public override UnitData ContainerUnitData
        {
            get { return this.unitData; }
        }
    }
}
