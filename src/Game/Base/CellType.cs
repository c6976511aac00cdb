/*
 * Cell states with NONE at zero; the magic-wall entries 4 to 8 differ only by colour.
 */
namespace Game.Base
{
	public enum CellType
	{
		NONE = 0,

		PETRIFICATION_LEVEL1 = 1,
		PETRIFICATION_LEVEL2 = 2,
		MIST = 3,
		MAGIC_WALL_RED = 4,
		MAGIC_WALL_GREEN = 5,
		MAGIC_WALL_BLUE = 6,
		MAGIC_WALL_YELLOW = 7,
		MAGIC_WALL_PURPLE = 8,
		MATCHING_BLOCKER = 9,
	}
}
