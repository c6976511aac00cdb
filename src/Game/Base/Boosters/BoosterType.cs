/*
 * Booster kinds: zero means none, 1 to 8 form one group, and 9 to 11 share the STARTUP_ prefix.
 */
namespace Game.Base.Boosters
{
	public enum BoosterType
	{
		NONE = 0,

		TRAINING = 1,
		COLORING = 2,
		UNION = 3,
		LIGHTING = 4,
		METEORS = 5,
		FREEZE = 6,
		STUN = 7,
		CLEANSE = 8,

		STARTUP_ADDITIONAL_MOVES = 9,
		STARTUP_ATTACK_AURA = 10,
		STARTUP_KILL_ENEMIES = 11,
	}
}
