/*
 * Gathers up to UNIT_COUNT enemy targets, each a cell with its world position, then sends meteors
 * at them. The camera first moves to the enemy field and then sweeps right toward the furthest
 * target. A coroutine drops a meteor on each target as the camera nears it. Each landing reports
 * the killed cell through UnitKilled. After the last landing, Finished runs and the apply listener
 * is notified.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game.Base.Configs;
using Game.Controllers;
using SmartLocalization;
using UnityEngine;

namespace Game.Base.Boosters
{
  public class MeteorsBooster : EnemyFieldBooster
  {
    public delegate void UnitKilledDelegate(int col, int row);

    /// <summary>
    /// Called once per landed meteor with the target's cell. Finished clears it.
    /// </summary>
    private UnitKilledDelegate UnitKilled;

    /// <summary>
    /// Sorted in place by x in Apply. The coroutine then consumes it from the front, nearest target
    /// first.
    /// </summary>
    private List<KeyValuePair<CellIndex, Vector3>> unitCoordinates; 
    private CameraController cameraController;
    private bool ready = false;
    private Tween cameraTweener;

    private const int UNIT_COUNT = 10;
    private const string METEORS_BOOSTER_DESCRIPTION = "meteors_booster_hint";

    public MeteorsBooster(CameraController cameraController)
    {
      boosterType = BoosterType.METEORS;

      unitCoordinates = new List<KeyValuePair<CellIndex, Vector3>>();

      this.cameraController = cameraController;

      boosterHintKey = METEORS_BOOSTER_DESCRIPTION;
    }

    /// <summary>
    /// Positions past UNIT_COUNT are dropped. The pick that brings the count to 10 sets ready and
    /// starts the strike.
    /// </summary>
    public void PickUnit(int col, int row, Vector3 unitPosition)
    {
      if (unitCoordinates.Count < UNIT_COUNT)
        unitCoordinates.Add(new KeyValuePair<CellIndex, Vector3>(new CellIndex(col, row), unitPosition));

      if (unitCoordinates.Count >= UNIT_COUNT)
      {
        ready = true;

        Apply();
      }
    }

    /// <summary>
    /// Starts the strike with the targets gathered so far, even fewer than UNIT_COUNT.
    /// </summary>
    public void ForceApply()
    {
      ready = true;

      Apply();
    }

    override public bool Ready()
    {
      return ready;
    }

    /// <summary>
    /// Only the overload that also takes a world position is supported. This one throws.
    /// </summary>
    override public void PickUnit(int col, int row)
    {
      throw new NotImplementedException();
    }

    public void Start()
    {
      Apply();
    }

    public void AddUnitKilledHandler(UnitKilledDelegate handler)
    {
      UnitKilled += handler;
    }

    override protected void Apply()
    {
      base.Apply();

      // Sorting by x makes the last element the rightmost target. For example, x values 500, 100
      // and 300 become 100, 300, 500, and the camera heads for 500.
      unitCoordinates.Sort((item1, item2) => item1.Value.x.CompareTo(item2.Value.x));

      var moveCameraTo = unitCoordinates[unitCoordinates.Count - 1].Value.x;

      // The sweep tween, the whoosh sound and the coroutine start only once the camera has reached
      // the enemy field.
      cameraController.MoveToEnemyField(delegate
          {
            cameraTweener = cameraController.DoMoveX(moveCameraTo, Settings.GetTimingSettings().meteorsStartSpeed, false).
              SetSpeedBased().
              SetEase(Ease.Linear);

            AudioManager.Instance.Notify(AudioManager.SoundEvent.METEORS_WHOSH);

            Helpers.StartCoroutine(MeteorsCoroutine());
          });
    }

    /// <summary>
    /// Besides calling the finished handlers, this drops the kill listeners so a later use starts
    /// clean.
    /// </summary>
    override protected void Finished()
    {
      base.Finished();

      UnitKilled = null;
    }

    /// <summary>
    /// Starts at most one meteor per frame and yields every frame until every target has a meteor.
    /// </summary>
    private IEnumerator MeteorsCoroutine()
    {
      var boosterSettings = Settings.GetMeteorsBoosterSettings();

      var unitPosition = unitCoordinates[0].Value;

      var unitCoordinatesForExplosion = new List<KeyValuePair<CellIndex, Vector3>>();
      var meteors = new List<GameObject>();

      var completedCount = 0;
      var totalCount = unitCoordinates.Count;

      while (unitCoordinates.Count > 0)
      {
        // A meteor starts when the camera tween has stopped or the next target is within
        // destroyDistance ahead of the camera. For example, with the camera at x 1000 and
        // destroyDistance 200, a target at 1150 gets a meteor and one at 1300 waits.
        if (!cameraTweener.IsPlaying() || (unitPosition.x - cameraController.transform.position.x <= boosterSettings.destroyDistance))
        {
          unitCoordinatesForExplosion.Add(unitCoordinates[0]);
          unitCoordinates.RemoveAt(0);

          var meteor = GameObjectsPool.GetMeteorObject();

          meteor.transform.position = unitPosition;
          // The meteor starts offset by meteorOffset on x and 2 units toward the camera on z, then
          // falls back onto the target.
          meteor.transform.Translate(boosterSettings.meteorOffset, 0, -2);

          meteors.Add(meteor);

          // Each landing takes the front of the pending and meteor queues. All meteors share one
          // fall time and a linear ease, so they land in the order they started.
          meteor.transform.DOMove(unitPosition, boosterSettings.meteorFallTime)
            .SetEase(Ease.Linear)
            .OnComplete(delegate
            {
              var unitCell = unitCoordinatesForExplosion[0].Key;
              var position = unitCoordinatesForExplosion[0].Value;

              unitCoordinatesForExplosion.RemoveAt(0);

              if (UnitKilled != null)
                UnitKilled(unitCell.col, unitCell.row);

              var explosion = GameObjectsPool.GetMeteorExplosion();
              explosion.transform.position = position - new Vector3(0, 0, 2);

              AudioManager.Instance.Notify(AudioManager.SoundEvent.METEORS_BOOM);

              GameObjectsPool.ReturnObject(meteors[0]);
              meteors.RemoveAt(0);

              if (unitCoordinatesForExplosion.Count == 0 && unitCoordinates.Count == 0)
                Finished();

              // The count fires the apply listener and the cleanup once, after the final landing,
              // even though Finished is called from the same landing.
              completedCount++;
              if (completedCount == totalCount)
              {
                if (ApplyListener != null)
                  ApplyListener(this);


                OnAppliedOrCancelled();
              }
            });

          // Moves on to the next target. The next frame's distance check uses this position.
          if (unitCoordinates.Count > 0)
          {
            unitPosition = unitCoordinates[0].Value;
          }

          yield return true;
        }
        else
        {
          yield return true;
        }
      }
    }
  }
}
