/*
 * Quest event kinds; UNKNOWN is -1, so the default value 0 is MATCH_KNIGHTS.
 */
namespace Game.Base.Quests
{
	public enum QuestEventType
	{
		UNKNOWN = -1,

		MATCH_KNIGHTS = 0,
		CREATE_KNIGHTS = 1,
		DESTROY_ENEMIE = 2,

		START_ATTACK = 3,

		LEVEL_PASS = 4,
	}
}
