/*
 * StartupBooster stores the typed callback data that each concrete startup booster uses in Apply.
 * StartupBoosterBase holds a ready flag: it stays false until SendReady, and Reset sets it back to
 * false. GetApplyTimeByType says when each startup type runs, and unlisted types throw
 * NotImplementedException.
 */
using System;

namespace Game.Base.Boosters.Startup
{
  public abstract class StartupBooster<T> : StartupBoosterBase where T : IStartupBoosterData
  {
    protected T boosterData;

    public StartupBooster(T boosterData)
    {
      this.boosterData = boosterData;
    }
  }

  public abstract class StartupBoosterBase
  {
    private bool ready = false;

    /// <summary>
    /// Callers poll this to learn when an Apply, which may be animated, has finished.
    /// </summary>
    public bool Ready
    {
      get { return ready; }
    }

    public void Reset()
    {
      ready = false;
    }

    public void SendReady()
    {
      ready = true;
    }

    public static STARTUP_BOOSTER_APPLY_TIME GetApplyTimeByType(BoosterType boosterType)
    {
      switch (boosterType)
      {
        case BoosterType.STARTUP_ADDITIONAL_MOVES:
          return STARTUP_BOOSTER_APPLY_TIME.ROUND_START;
        case BoosterType.STARTUP_ATTACK_AURA:
          return STARTUP_BOOSTER_APPLY_TIME.ROUND_START;
        case BoosterType.STARTUP_KILL_ENEMIES:
          return STARTUP_BOOSTER_APPLY_TIME.ATTACK_START;
        default:
          throw new NotImplementedException("Type not setted up");
      }
    }

    protected abstract BoosterType BoosterType { get; }
    public abstract void Apply();
  }
}
