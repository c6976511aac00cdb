/*
 * Editor container holding only a color and supplying null unit data. Update raises DataChanged
 * whenever the color differs from the one recorded at the last change, then records the new color.
 */
using Game.Base.Units;

namespace MatchWarriorsEditor.Behaviours.ScriptableObjects
{
    class MagicWallScriptableObject : ScriptableInspectorContainerBase
    {
        public PlayerUnitData.Color color;

        private PlayerUnitData.Color previousColor;

        public override UnitData ContainerUnitData
        {
            get
            {
                return null;
            }
        }

        public override void Update()
        {
            base.Update();
            if (this.color != this.previousColor)
            {
                OnDataChanged();
                this.previousColor = this.color;
            }
        }
    }
}
