/*
 * Picking a unit of any real colour stores that colour and applies at once. Ready holds once a
 * colour is set, and ResetSelection clears it and shows the shared invalid-pick hint. Apply
 * charges the stock, gives the listener the colour, then releases the listeners and plays the
 * CLEANSE_BOOSTER sound event.
 */
using Game.Base.Units;
using SmartLocalization;
using UnityEngine;

namespace Game.Base.Boosters
{
  public class TrainingBooster : PlayerFieldBooster
  {
    private const string TRAINING_BOOSTER_DESCRIPTION = "upgrade_booster_hint";

    public TrainingBooster()
    {
      boosterType = BoosterType.TRAINING;

      boosterHintKey = TRAINING_BOOSTER_DESCRIPTION;
    }

    override public void PickColor(Base.Units.PlayerUnitData.Color color, int col, int row)
    {
      // Picks on cells with no colour are ignored and do not charge the stock.
      if (color != Base.Units.PlayerUnitData.Color.NONE)
      {
        targetColor = color;
        Apply();
      }
    }

    override public bool Ready()
    {
      return targetColor != Base.Units.PlayerUnitData.Color.NONE;
    }

    public override void ResetSelection()
    {
      base.ResetSelection();

      SendHintChanged(LanguageManager.Instance.GetTextValue(HINT_INVALID_PICK));
    }

    override protected void Apply()
    {
      base.Apply();

      if (ApplyListener != null)
        ApplyListener(this);

      OnAppliedOrCancelled();

      AudioManager.Instance.Notify(AudioManager.SoundEvent.CLEANSE_BOOSTER);
    }
  }
}
