/*
 * Holds one board cell's optional PlayerUnitData. CellIsUnit is true exactly when a non-null unit
 * was last stored through SetUnitData or set by default.
 */
using Game.Base.Units;

namespace Game.Base
{
    internal class PlayerFieldCell : IFieldCell 
    {
        private PlayerUnitData playerUnitData;

        public PlayerFieldCell()
        {
        }

        public bool CellIsUnit()
        {
            return playerUnitData != null;
        }

        public PlayerUnitData GetUnitData()
        {
            return playerUnitData;
        }

        public void SetUnitData(PlayerUnitData unitData)
        {
            playerUnitData = unitData;
        }
    }
}
