/*
 * Freezes one picked enemy cell. PickUnit stores the cell and applies at once. ResetSelection
 * clears the pick back to -1 and shows the invalid-pick hint.
 */
using Game.Controllers;
using SmartLocalization;
using UnityEngine;

namespace Game.Base.Boosters
{
  public class FreezeBooster : EnemyFieldBooster
  {
    private const string FREEZE_BOOSTER_DESCRIPTION = "freeze_booster_hint";
    protected const string HINT_INVALID_PICK = "freeze_booster_invalid";

    public FreezeBooster()
    {
      boosterType = BoosterType.FREEZE;
      boosterHintKey = FREEZE_BOOSTER_DESCRIPTION;
    }

    override public void PickUnit(int col, int row)
    {
      selectedCol = col;
      selectedRow = row;

      Apply();
    }

    override public bool Ready()
    {
      return selectedCol != -1;
    }

    public override void ResetSelection()
    {
      base.ResetSelection();

      selectedCol = -1;
      selectedRow = -1;

      SendHintChanged(LanguageManager.Instance.GetTextValue(HINT_INVALID_PICK));
    }

    /// <summary>
    /// The listener is called before OnAppliedOrCancelled clears it, so it can still read
    /// SelectedCol and SelectedRow.
    /// </summary>
    override protected void Apply()
    {
      base.Apply();

      if (ApplyListener != null)
        ApplyListener(this);

      AudioManager.Instance.Notify(AudioManager.SoundEvent.ICE_BLOCK);

      OnAppliedOrCancelled();
    }
  }
}
