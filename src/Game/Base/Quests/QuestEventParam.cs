/*
 * Keys for the parameter dictionary sent with quest events.
 */
namespace Game.Base.Quests
{
	public enum QuestEventParam
	{
		KNIGHTS_COLOR = 0,
		KNIGHTS_LEVEL = 1,
		KNIGHTS_NUM = 2,
		ENEMIES_NUM = 3,
	}
}
