/*
 * Mind-control booster: picking an enemy cell applies at once, and after the cleanup the camera
 * moves to the x given through SetTargetXPosition. SelectMultipleUnits reuses the pooled borders
 * it already has and takes more from the pool only when needed.
 */
using Game.Controllers;
using SmartLocalization;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Base.Boosters
{
  public class StunBooster : EnemyFieldBooster
  {
    private List<GameObject> selectionBorders;

    /// <summary>
    /// Set through SetTargetXPosition before the pick, because Apply moves the camera there.
    /// </summary>
    private float targetX;
    private CameraController cameraController;

    private const string STUN_BOOSTER_DESCRIPTION = "stun_booster_description";
    private const string INVALID_PICK_HINT = "stun_booster_invalid_pick";

    public StunBooster(CameraController cameraController)
    {
      boosterType = BoosterType.STUN;
      boosterHintKey = STUN_BOOSTER_DESCRIPTION;
      this.cameraController = cameraController;
    }

    override public void PickUnit(int col, int row)
    {
      selectedCol = col;
      selectedRow = row;

      Apply();
    }

    public override void ResetSelection()
    {
      base.ResetSelection();

      // The base reset already calls the overridden HideSelectionBorder, so this second call finds
      // an empty list and does nothing.
      HideSelectionBorder();

      SendHintChanged(LanguageManager.Instance.GetTextValue(INVALID_PICK_HINT));
    }

    public override void Cancel()
    {
      base.Cancel();

      HideSelectionBorder();
    }

    override public bool Ready()
    {
      return selectedCol != -1;
    }

    public void SelectMultipleUnits(List<Transform> unitsPositions)
    {
      if (selectionBorders == null)
        selectionBorders = new List<GameObject>();

      var i = 0;

      // Existing borders are moved first and new ones are taken only for extra positions. For
      // example, with three borders and two positions, two are moved and the third is hidden. With
      // five positions, two more come from the pool.
      for (; i < unitsPositions.Count; i++)
      {
        GameObject selectionBorder = null;

        if (i < selectionBorders.Count)
        {
          selectionBorder = selectionBorders[i];
        }
        else
        {
          selectionBorder = GameObjectsPool.ShowSelectionBorder();
          selectionBorders.Add(selectionBorder);
        }

        selectionBorder.transform.position = unitsPositions[i].position;
        selectionBorder.SetActive(true);
      }

      // Borders left over from an earlier, larger selection are hidden, not returned to the pool.
      for (var j = i; j < selectionBorders.Count; j++)
      {
        selectionBorders[j].SetActive(false);
      }
    }

    public void SetTargetXPosition(float x)
    {
      targetX = x;
    }

    override protected void Apply()
    {
      base.Apply();

      if (ApplyListener != null)
        ApplyListener(this);

      OnAppliedOrCancelled();

      HideSelectionBorder();

      // The camera move comes after the listener and the cleanup, so it happens whatever the
      // listener did.
      cameraController.DoMoveX(targetX, 1, false);

      AudioManager.Instance.Notify(AudioManager.SoundEvent.MIND_CONTROL_BOOSTER);
    }

    /// <summary>
    /// Replaces the single-border hide. Every multi-selection border goes back to the pool and the
    /// list is emptied, and the base border is not touched.
    /// </summary>
    public override void HideSelectionBorder()
    {
      if (selectionBorders != null)
      {
        for (var i = 0; i < selectionBorders.Count; i++)
        {
          GameObjectsPool.ReturnObject(selectionBorders[i]);
        }

        selectionBorders.Clear();
      }
    }
  }
}
