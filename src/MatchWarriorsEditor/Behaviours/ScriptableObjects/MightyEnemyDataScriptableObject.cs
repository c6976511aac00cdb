/*
 * Editor container exposing a MightyUnitData, whose Update raises DataChanged when the unit's
 * color changes.
 */
using Game.Base.Units;

namespace MatchWarriorsEditor.Behaviours.ScriptableObjects
{
    class MightyEnemyDataScriptableObject : ScriptableInspectorContainerBase
    {
        public MightyUnitData unitData;

        private PlayerUnitData.Color previousColor;

        public override UnitData ContainerUnitData
        {
            get
            {
                return this.unitData;
            }
        }

        public override void Update()
        {
            base.Update();
            if (this.unitData.color != this.previousColor)
            {
                // Raised before the color is stored, so subscribers run while previousColor still
                // holds the old value.
                OnDataChanged();
                this.previousColor = this.unitData.color;
            }
        }
    }
}
