using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;

namespace Game.Base.Boosters
{
  /// <summary>
  /// Two-stage booster: the first picked colour becomes targetColor and the hint moves to stage
  /// two, and a second, different colour becomes secondTargetColor and applies it.
  /// </summary>
  public class ColoringBooster : PlayerFieldBooster
  {
    private const string COLORING_BOOSTER_DESCRIPTION = "hint_coloring_booster";
    private const string COLORING_BOOSTER_DESCRIPTION_STAGE2 = "hint_coloring_booster_2";

    /// <summary>
    /// True once the first colour has been picked. ResetSelection clears it.
    /// </summary>
    private bool firstUnitSettedUp = false;

    /// <summary>
    /// One pooled border per unit marked by SelectMultipleUnits. HideSelection returns them to the
    /// pool.
    /// </summary>
    private List<GameObject> selectionBorders;

    public ColoringBooster()
    {
      boosterType = BoosterType.COLORING;

      boosterHintKey = COLORING_BOOSTER_DESCRIPTION;
    }

    override public void PickColor(Base.Units.PlayerUnitData.Color color, int col, int row)
    {
      // Picks on cells with no colour are ignored, and the stage does not change.
      if (color == Base.Units.PlayerUnitData.Color.NONE)
        return;

      // The flag is cleared with the selection, so after a reset the next pick counts as the first colour.
      if (!firstUnitSettedUp)
      {
        targetColor = color;

        firstUnitSettedUp = true;

        HideSelectionBorder();

        SendHintChanged(LanguageManager.Instance.GetTextValue(COLORING_BOOSTER_DESCRIPTION_STAGE2));
      }
      else if (color != targetColor)
      {
        secondTargetColor = color;

        Apply();
      }
      else
      {
        // Color cannot be the same.
        SendHintChanged(LanguageManager.Instance.GetTextValue(HINT_INVALID_PICK));
      }
    }

    /// <summary>
    /// Each given transform gets its own pooled border at its position. A new list is made on every
    /// call.
    /// </summary>
    public void SelectMultipleUnits(List<Transform> unitsPositions)
    {
      selectionBorders = new List<GameObject>();

      for (var i = 0; i < unitsPositions.Count; i++)
      {
        var selectionBorder = GameObjectsPool.ShowSelectionBorder();

        selectionBorder.transform.position = unitsPositions[i].position;
        selectionBorder.SetActive(true);

        selectionBorders.Add(selectionBorder);
      }
    }

    override public bool Ready()
    {
      // Both colours must be set. ResetSelection clears only targetColor, so after a reset Ready
      // is false until a first colour is picked again.
      return secondTargetColor != Base.Units.PlayerUnitData.Color.NONE && targetColor != Base.Units.PlayerUnitData.Color.NONE;
    }

    /// <summary>
    /// Besides the base cleanup, this also returns the borders placed by SelectMultipleUnits.
    /// </summary>
    override public void Cancel()
    {
      base.Cancel();

      HideSelection();
    }

    /// <summary>
    /// The listener runs after the stock deduction and before OnAppliedOrCancelled clears it, so it
    /// sees both picked colours.
    /// </summary>
    override protected void Apply()
    {
      base.Apply();

      if (ApplyListener != null)
        ApplyListener(this);


      OnAppliedOrCancelled();

      HideSelection();

      AudioManager.Instance.Notify(AudioManager.SoundEvent.COLORING_BOOSTER);
    }

    override public void ResetSelection()
    {
      base.ResetSelection();

      // The base reset hides the border and sets targetColor to NONE. This line resets the stage
      // so the next valid pick counts as the first colour.
      firstUnitSettedUp = false;
    }

    private void HideSelection()
    {
      if (selectionBorders != null)
      {
        for (var i = 0; i < selectionBorders.Count; i++)
        {
          GameObjectsPool.ReturnObject(selectionBorders[i]);
        }
      }

    }


  }
}
