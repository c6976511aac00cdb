/*
 * Three duration levels, SHORT through LONG, numbered 0 to 2.
 */
namespace Game.Base.Quests
{
  public enum QuestDuration
  {
    SHORT = 0,
    MEDIUM = 1,
    LONG = 2
  }
}
