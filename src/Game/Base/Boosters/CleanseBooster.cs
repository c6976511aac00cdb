/*
 * A player-field booster that needs no pick: Ready is always true, and ApplyCleanse charges,
 * notifies and releases in a single call. ResetSelection sends the cannot-apply hint before
 * Cancel, because Cancel clears the hint listeners.
 */
using SmartLocalization;
using UnityEngine;

namespace Game.Base.Boosters
{
  public class CleanseBooster : PlayerFieldBooster
  {
    private const string CLEANSE_BOOSTER_CANT_APPLY = "cleanse_booster_cant_apply";
    public CleanseBooster()
    {
      boosterType = BoosterType.CLEANSE;
    }

    override public void PickColor(Base.Units.PlayerUnitData.Color color, int col, int row)
    {
    }

    override public bool Ready()
    {
      return true;
    }

    public void ApplyCleanse()
    {
      Apply();

      if (ApplyListener != null)
        ApplyListener(this);

      OnAppliedOrCancelled();  

      AudioManager.Instance.Notify(AudioManager.SoundEvent.CLEANSE_BOOSTER);
    }

    public override void ResetSelection()
    {
      base.ResetSelection();

      SendHintChanged(LanguageManager.Instance.GetTextValue(CLEANSE_BOOSTER_CANT_APPLY));
      Cancel();
    }
  }
}
