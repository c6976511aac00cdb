/*
 * Per-round data: a move count and a jagged grid of player cells.
 */
namespace Game.Base.Configs
{
	public struct RoundParams
	{
		public int moves;
		public PlayerCell[][] playerCells;
	}
}
