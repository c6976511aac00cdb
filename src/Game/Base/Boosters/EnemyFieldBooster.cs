/*
 * Base for boosters aimed at an enemy cell. A selectedCol or selectedRow of -1 means no cell is
 * picked. Finished calls the handlers added through AddFinishedHandler, then drops them, so they
 * fire at most once.
 */
using Game.Controllers;

using System;
using SmartLocalization;
using UnityEngine;

namespace Game.Base.Boosters
{
  public abstract class EnemyFieldBooster : BoosterBase<EnemyFieldBooster>
  {
    public abstract void PickUnit(int col, int row);

    protected int selectedCol = -1;
    protected int selectedRow = -1;

    private Action FinishedWork;

    public int SelectedCol { get { return selectedCol; } }
    public int SelectedRow { get { return selectedRow; } }

    public void AddFinishedHandler(Action handler)
    {
      FinishedWork += handler;
    }

    virtual protected void Finished()
    {
      if (FinishedWork != null)
      {
        FinishedWork();
      }

      FinishedWork = null;
    }
  }
}
