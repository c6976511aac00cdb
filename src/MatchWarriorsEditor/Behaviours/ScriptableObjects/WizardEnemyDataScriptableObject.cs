/*
 * Editor container exposing a WizardUnitData. Update raises DataChanged whenever the wizard's
 * color differs from the last recorded one.
 */
using Game.Base.Units;

namespace MatchWarriorsEditor.Behaviours.ScriptableObjects
{
    class WizardEnemyDataScriptableObject : ScriptableInspectorContainerBase
    {
        public WizardUnitData unitData;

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
            // The first Update fires unless the color equals the enum's default value.
            if (this.previousColor != this.unitData.color)
            {
                OnDataChanged();
                this.previousColor = this.unitData.color;
            }
        }
    }
}
