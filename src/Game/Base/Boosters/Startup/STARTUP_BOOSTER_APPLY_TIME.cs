/*
 * Two moments when a startup booster can apply: round start or attack start.
 */
namespace Game.Base.Boosters.Startup
{
	public enum STARTUP_BOOSTER_APPLY_TIME
	{
		ROUND_START = 0,
		ATTACK_START = 1,
	}
}
