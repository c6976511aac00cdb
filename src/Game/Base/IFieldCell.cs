namespace Game.Base
{
    /// <summary>
    /// Marks one board cell that may hold a player unit.
    /// </summary>
    public interface IFieldCell
    {
    }
}
