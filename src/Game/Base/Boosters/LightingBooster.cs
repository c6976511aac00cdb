/*
 * Strikes one picked enemy cell. PickUnit stores the cell and applies at once, and the listener
 * reads the cell before the cleanup clears it.
 */
using Game.Controllers;
using SmartLocalization;
using UnityEngine;

namespace Game.Base.Boosters
{
  class LightingBooster : EnemyFieldBooster
  {
    private const string LIGHTING_BOOSTER_DESCRIPTION = "lighting_booster_hint";

    public LightingBooster()
    {
      boosterType = BoosterType.LIGHTING;
      boosterHintKey = LIGHTING_BOOSTER_DESCRIPTION;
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

    override protected void Apply()
    {
      base.Apply();

      if (ApplyListener != null)
        ApplyListener(this);

      AudioManager.Instance.Notify(AudioManager.SoundEvent.LIGHTING);

      OnAppliedOrCancelled();
    }
  }
}
