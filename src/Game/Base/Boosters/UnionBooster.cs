/*
 * Stores the picked unit's cell together with its colour, then applies at once. The listener can
 * read the cell through Col and Row and the colour through FirstPickedColor.
 */
using SmartLocalization;

using UnityEngine;

namespace Game.Base.Boosters
{
  class UnionBooster : PlayerFieldBooster
  {
    private int col;
    private int row;

    private const string UNION_BOOSTER_DESCRIPTION = "magnet_booster_hint";

    public UnionBooster()
    {
      boosterType = BoosterType.UNION;
      boosterHintKey = UNION_BOOSTER_DESCRIPTION;
    }

    override public void PickColor(Base.Units.PlayerUnitData.Color color, int col, int row)
    {
      if (color != Base.Units.PlayerUnitData.Color.NONE)
      {
        // The cell and colour are stored before Apply because the listener reads them during
        // Apply.
        this.col = col;
        this.row = row;
        targetColor = color;
        Apply();
      }
    }

    override public bool Ready()
    {
      return targetColor != Base.Units.PlayerUnitData.Color.NONE;
    }

    /// <summary>
    /// Keeps the last picked value. ResetSelection does not clear Col or Row.
    /// </summary>
    public int Col
    {
      get { return col; }
    }

    public int Row
    {
      get { return row; }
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
    }

  
  }
}
