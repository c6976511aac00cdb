/*
 * Distinguishes player units from blocker units on the player field.
 */
namespace Game.Base.Configs
{
	public enum PlayerFieldUnitType
	{
		PLAYER_UNIT = 0,
		BLOCKER_UNIT = 1,
	}
}
