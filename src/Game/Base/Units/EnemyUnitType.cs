/*
 * Two enemy unit kinds; the default value zero is SIMPLE.
 */
namespace Game.Base.Units
{
	public enum EnemyUnitType
	{
		SIMPLE = 0,
		WALL   = 1,
	}
}
