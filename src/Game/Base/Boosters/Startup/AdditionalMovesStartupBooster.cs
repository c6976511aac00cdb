/*
 * Adds ADDITIONAL_MOVES_COUNT bonus moves one at a time over ADD_MOVES_TIME seconds, then marks
 * itself ready.
 */
using DG.Tweening;

namespace Game.Base.Boosters.Startup
{
  public class AdditionalMovesStartupBooster : StartupBooster<AdditionalMovesBoosterData>
  {
    public const int ADDITIONAL_MOVES_COUNT = 3;

    private const float ADD_MOVES_TIME = 1.00f;

    public AdditionalMovesStartupBooster(AdditionalMovesBoosterData data)
      : base(data)
    {
    }

    protected override BoosterType BoosterType
    {
      get
      {
        return BoosterType.STARTUP_ADDITIONAL_MOVES;
      }
    }

    public override void Apply()
    {
      var current = 0;

      AudioManager.Instance.Notify(AudioManager.SoundEvent.ADD_BONUS_MOVE);

      // The tweened value rises linearly from 0 to 3. One move is added each time its integer part
      // rises above current. If a frame skips past several integers, only one move is added for
      // that frame.
      DOVirtual.Float(0, ADDITIONAL_MOVES_COUNT, ADD_MOVES_TIME,
        delegate(float value)
      {
        if (current < (int)value)
        {
          current = (int)value;

          boosterData.addBonusMoveDelegate(1);
        }
      }).
        OnComplete(SendReady).
        SetEase(Ease.Linear);
    }
  }

  /// <summary>
  /// Carries the callback that adds bonus moves. It is called with 1 for each move.
  /// </summary>
  public struct AdditionalMovesBoosterData : IStartupBoosterData
  {
    public delegate void AddMovesDelegate(int num);

    public readonly AddMovesDelegate addBonusMoveDelegate;

    public AdditionalMovesBoosterData(AddMovesDelegate addMovesDelegate)
    {
      this.addBonusMoveDelegate = addMovesDelegate;
    }
  }
}
