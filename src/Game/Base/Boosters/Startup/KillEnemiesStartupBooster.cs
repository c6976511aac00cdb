/*
 * Fires meteors at KILL_UNITS_COUNT random enemy units while the camera sweeps right toward the
 * furthest one. Each landing kills its unit through the data's callback. After the last landing
 * the camera stops, and the booster becomes ready once waitAfterBooster has passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game.Base.Configs;
using Game.Controllers;
using UnityEngine;

namespace Game.Base.Boosters.Startup
{
  public class KillEnemiesStartupBooster : StartupBooster<KillEnemiesBoosterData>
  {
    public const int KILL_UNITS_COUNT = 3;

    public KillEnemiesStartupBooster(KillEnemiesBoosterData boosterData) : base(boosterData)
    {
    }

    protected override BoosterType BoosterType
    {
      get
      {
        return BoosterType.STARTUP_KILL_ENEMIES;
      }
    }

    public override void Apply()
    {
      List<CellIndex> indices;
      List<Vector3> positions;

      // The callback fills both lists. Entries with the same list position are treated as the same
      // unit.
      boosterData.getRandomUnitsDelegate(out indices, out positions, KILL_UNITS_COUNT);

      // The two lists are sorted separately, by x and by column. A position still matches its cell
      // only if ascending column gives the same order as ascending x.
      positions.Sort((item1, item2) => item1.x.CompareTo(item2.x));
      indices.Sort((item1, item2) => item1.col.CompareTo(item2.col));

      var moveCameraTo = positions[positions.Count - 1].x;

      boosterData.cameraController.DoMoveX(moveCameraTo, Settings.GetKillEnemiesStartupBoosterSettings().cameraMoveSpeed, false).
        SetSpeedBased().
        SetEase(Ease.Linear);

      Helpers.StartCoroutine(MeteorsCoroutine(indices, positions));
    }

    /// <summary>
    /// Consumes both lists from the front. The tmp lists keep the in-flight targets in launch order
    /// for the landing handlers.
    /// </summary>
    private IEnumerator MeteorsCoroutine(List<CellIndex> indices, List<Vector3> positions)
    {
      var tmpIndices = new List<CellIndex>();
      var tmpPositions = new List<Vector3>();
      var meteors = new List<GameObject>();

      var boosterSettings = Settings.GetKillEnemiesStartupBoosterSettings();

      var unitPosition = positions[0];

      while (positions.Count > 0)
      {
        // There is no fallback for a finished camera tween here: a meteor starts only once the
        // target is within destroyDistance minus 300 of the camera. For example, with
        // destroyDistance 500 and the camera at x 1000, a target at 1150 launches and one at 1250
        // waits.
        if (unitPosition.x - boosterData.cameraController.transform.position.x <= boosterSettings.destroyDistance - 300)
        {
          var meteor = GameObjectsPool.GetMeteorObject();

          meteor.transform.position = unitPosition;
          meteor.transform.Translate(boosterSettings.meteorOffset, 0, -2);

          tmpIndices.Add(indices[0]);
          indices.RemoveAt(0);

          tmpPositions.Add(positions[0]);
          positions.RemoveAt(0);

          meteors.Add(meteor);

          // All meteors share one fall time and a linear ease, so each landing handler can take
          // the front entry of the tmp lists.
          meteor.transform.DOMove(unitPosition, boosterSettings.meteorFallTime)
            .SetEase(Ease.Linear)
            .OnComplete(delegate
            {
              boosterData.killUnitDelegate(tmpIndices[0]);

              var explosion = GameObjectsPool.GetMeteorExplosion();
              explosion.transform.position = tmpPositions[0] - new Vector3(0, 0, 2);

              GameObjectsPool.ReturnObject(meteors[0]);

              tmpPositions.RemoveAt(0);
              tmpIndices.RemoveAt(0);
              meteors.RemoveAt(0);

              // Reached only by the last landing. The camera is stopped, and ready is delayed by
              // waitAfterBooster.
              if (positions.Count == 0 && tmpPositions.Count == 0)
              {
                boosterData.cameraController.StopMovement();

                Helpers.Invoke(delegate
                {
                  SendReady();
                }, boosterSettings.waitAfterBooster);
              }
            });

          if (positions.Count > 0)
          {
            unitPosition = positions[0];
          }
        }

        yield return true;
      }
    }
  }

  public class KillEnemiesBoosterData : IStartupBoosterData
  {
    /// <summary>
    /// Fills the out lists with up to unitsCount units. Apply indexes the last position, so the
    /// lists must not be empty.
    /// </summary>
    public delegate void GetRandomUnitsDelegate(out List<CellIndex> unitsIndices, out List<Vector3> unitsPositions, int unitsCount);
    public delegate void KillUnitDelegate(CellIndex cell);

    public readonly KillUnitDelegate killUnitDelegate;
    public readonly CameraController cameraController;
    public readonly GetRandomUnitsDelegate getRandomUnitsDelegate;

    public KillEnemiesBoosterData(GetRandomUnitsDelegate getRandomUnitsDelegate, KillUnitDelegate killUnitDelegate, CameraController cameraController)
    {
      this.killUnitDelegate = killUnitDelegate;
      this.cameraController = cameraController;

      this.getRandomUnitsDelegate = getRandomUnitsDelegate;
    }
  }
}
