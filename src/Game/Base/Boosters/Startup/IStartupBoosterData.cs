namespace Game.Base.Boosters.Startup
{
  /// <summary>
  /// Marks the per-type data of a start-of-round booster.
  /// </summary>
  public interface IStartupBoosterData
  {
  }
}
