/*
 * Base for boosters aimed at a player unit's colour. NONE in targetColor or secondTargetColor
 * means no pick yet. ResetSelection clears only the first colour. HINT_INVALID_PICK is the
 * invalid-pick hint shared by the colour boosters.
 */
using Game.Base.Units;
using SmartLocalization;
using UnityEngine;

namespace Game.Base.Boosters
{

  public abstract class PlayerFieldBooster : BoosterBase<PlayerFieldBooster>
  {
    protected Base.Units.PlayerUnitData.Color targetColor = Base.Units.PlayerUnitData.Color.NONE;
    protected Base.Units.PlayerUnitData.Color secondTargetColor = Base.Units.PlayerUnitData.Color.NONE;

    public Base.Units.PlayerUnitData.Color FirstPickedColor { get { return targetColor; } }
    public Base.Units.PlayerUnitData.Color SecondPickedColor { get { return secondTargetColor; } }

    protected const string HINT_INVALID_PICK = "hint_coloring_booster_3";

    override public void ResetSelection()
    {
      base.ResetSelection();

      targetColor = Base.Units.PlayerUnitData.Color.NONE;
    }

    public abstract void PickColor(Units.PlayerUnitData.Color color, int col, int row);
  }
}
