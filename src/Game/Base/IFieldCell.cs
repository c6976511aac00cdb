using Game.Base.Units;

namespace Game.Base
{
    /// <summary>
    /// One board cell that may hold a player unit.
    /// </summary>
    public interface IFieldCell
    {
        bool CellIsUnit();

        PlayerUnitData GetUnitData();

        void SetUnitData(PlayerUnitData unitData);
    }
}
