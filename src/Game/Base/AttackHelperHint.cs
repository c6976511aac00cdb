/*
 * Predicts, row by row, whether the player's units would destroy every enemy in that row, and uses
 * the prediction to drive hints: kill hints on enemies that would fall and a back-fire effect on
 * player rows that clear completely. UpdateRow does the prediction. It walks player units from the
 * rightmost column leftward against enemies from column 0 rightward, trades attack values through
 * TestAttackEnemyUnit and lets magic walls filter which attackers get through. The public entry
 * points differ in which rows they recompute and which drag offset they apply, so a hint can
 * reflect a row or column still being dragged. The playerField flag, flipped by OnFieldSwitch and
 * set back by Reset, decides whether enemy kill hints are refreshed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Controllers;
using Game.Behaviour;
using Game.Base.Units;

namespace Game.Base
{
	public class AttackHelperHint
	{
        private PlayerFieldController playerFieldController;
        private EnemyFieldController enemyFieldController;
        /// <summary>
        /// Scratch list of the distinct wall colours passed so far in the row being simulated.
        /// UpdateRow clears it at its start, so nothing carries over between rows, but two
        /// simulations must not run at the same time.
        /// </summary>
        private List<PlayerUnitData.Color> magicWallColors;
        /// <summary>
        /// True at construction and after Reset, and toggled by each OnFieldSwitch; enemy kill
        /// hints are recomputed only while it is false.
        /// </summary>
        private bool playerField = true;

        public AttackHelperHint(PlayerFieldController playerFieldController, EnemyFieldController enemyFieldController)
        {
            this.playerFieldController = playerFieldController;
            this.enemyFieldController = enemyFieldController;
            magicWallColors = new List<PlayerUnitData.Color>(4);
        }

        /// <summary>
        /// Written only by UpdatePlayerFieldHint: true when every row clears all its enemies, which
        /// includes rows with no live, unfrozen enemy at all.
        /// </summary>
        public bool AllEnemiesKilled
        {
            get;
            private set;
        }

        public void Reset()
        {
            playerField = true;
        }

        public void UpdatePlayerFieldHint()
        {
            bool allKilled = true;
            int killedRows = 0;
            int lastKilledRow = -1;
            for (int row = 0; row < playerFieldController.Rows; row++)
            {
                bool rowKilled;
                // Enemy hints are left untouched here; only the player row highlight and the
                // per-row kill result are updated.
                UpdateRow(row, false, out rowKilled);
                if (rowKilled)
                {
                    // Keeps the highest cleared row index; -1 means no row cleared, which skips
                    // the tutorial block below.
                    lastKilledRow = row;
                    killedRows++;
                }
                allKilled &= rowKilled;
            }
            AllEnemiesKilled = allKilled;
            if (TutorialMain.Instance.TutorialNumber == 6 && lastKilledRow != -1)
            {
                if (TutorialMain.Instance.TutorialStep == 5)
                {
                    Action onHighlightDone = null;
                    // When every row clears, the whole-field highlight is chained to start after
                    // the row highlight completes.
                    if (killedRows == playerFieldController.Rows)
                    {
                        onHighlightDone = () =>
                        {
                            Helpers.StartCoroutine(PlayAllUnitsHighlightedTutorial());
                        };
                    }
                    PlayerUnit firstUnit = playerFieldController.GetUnit(0, lastKilledRow) as PlayerUnit;
                    PlayerUnit lastUnit = playerFieldController.GetUnit(playerFieldController.Cols - 1, lastKilledRow) as PlayerUnit;
                    // While the last unit of the row is a child of the first, the highlight call
                    // receives a hierarchy that contains both ends of the row; the original parent
                    // is restored right after the call.
                    lastUnit.transform.parent = firstUnit.transform;
                    TutorialMain.Instance.SendEventHighlightWithMessage(firstUnit.gameObject, Camera.main, onHighlightDone, firstUnit.TutorialFixRect, true, 2f);
                    lastUnit.transform.parent = firstUnit.transform.parent;
                }
                else if (TutorialMain.Instance.TutorialStep == 6 && killedRows == playerFieldController.Rows)
                {
                    TutorialMain.Instance.SendEventHighlightWithMessage(playerFieldController.gameObject, Camera.main, null, default(Rect), true, 0f);
                }
            }
        }

        public void OnFieldSwitch()
        {
            // Enemy hints are recomputed only on the flip to false; flipping back to true leaves
            // them as they were.
            playerField = !playerField;
            if (!playerField)
            {
                for (int row = 0; row < playerFieldController.Rows; row++)
                {
                    UpdateRow(row, true);
                }
            }
        }

        /// <summary>
        /// Recomputes only the dragged row, reading each player unit from its column shifted by
        /// dragCols with wrap-around, as if the drag were already applied.
        /// </summary>
        public void OnRowDragged(int rowNum, int dragCols)
        {
            UpdateRow(rowNum, false, -1, 0, dragCols);
        }

        /// <summary>
        /// A vertical drag moves one unit in every row, so all rows are recomputed; in each one
        /// only the unit in colNum is read from a row shifted by dragRows.
        /// </summary>
        public void OnColDragged(int colNum, int dragRows)
        {
            for (int row = 0; row < playerFieldController.Rows; row++)
            {
                UpdateRow(row, false, colNum, dragRows, 0);
            }
        }

        public void UpdateEnemyFieldHint()
        {
            if (!playerField)
            {
                for (int row = 0; row < playerFieldController.Rows; row++)
                {
                    UpdateRow(row, true);
                }
            }
        }

        /// <summary>
        /// Uses the enemy field's row count for both the enemy hints and the player row highlights,
        /// so the player rows cleared are the ones with the same indices.
        /// </summary>
        public void HideHints()
        {
            for (int row = 0; row < enemyFieldController.Rows; row++)
            {
                for (int col = 0; col < enemyFieldController.Cols; col++)
                {
                    EnemyUnit enemy = enemyFieldController.GetUnit(col, row);
                    if (enemy != null)
                    {
                        enemy.ShowKillHint(false);
                    }
                }
                HighlightPlayerRow(row, false);
            }
        }

        /// <summary>
        /// Overload for callers that don't need the kill result.
        /// </summary>
        private void UpdateRow(int row, bool updateEnemyHints, int moveCol = -1, int dragRows = 0, int dragCols = 0)
        {
            bool allEnemiesKilled;
            UpdateRow(row, updateEnemyHints, out allEnemiesKilled, moveCol, dragRows, dragCols);
        }

        /// <summary>
        /// Runs the row as a queue fight. Each pass of the loop does one of three things: it
        /// fetches the next player attacker, it steps over a wall or an empty, dead or frozen enemy
        /// cell, or it resolves one exchange between the current pair. The out flag stays true when
        /// the enemy columns run out. It turns false as soon as an enemy is left with no attacker
        /// to face it.
        /// </summary>
        private void UpdateRow(int row, bool updateEnemyHints, out bool allEnemiesKilled, int moveColNum = -1, int dragRows = 0, int dragCols = 0)
        {
            PlayerUnit currentPlayerUnit = null;
            EnemyUnit currentEnemyUnit = null;
            int playerCol = playerFieldController.Cols - 1;
            int playerStrength = 0;
            int enemyStrength = 0;
            allEnemiesKilled = true;
            magicWallColors.Clear();
            int enemyCol = 0;
            while (enemyCol < enemyFieldController.Cols)
            {
                // A new attacker is fetched only after the previous one is spent. The for-loop
                // also decrements playerCol past the unit it finds, so the next search starts one
                // column further left.
                if (currentPlayerUnit == null && playerCol >= 0)
                {
                    for (; playerCol >= 0 && currentPlayerUnit == null; playerCol--)
                    {
                        int unitRow = row;
                        int unitCol = playerCol;
                        if (dragCols != 0)
                        {
                            // With 5 columns, playerCol 4 and dragCols 1, the column read is (4 +
                            // 5 + 1) % 5 = 0. Adding Cols first keeps the sum non-negative for
                            // leftward drags of up to a full row.
                            unitCol += playerFieldController.Cols + dragCols;
                            unitCol %= playerFieldController.Cols;
                        }
                        if (unitCol == moveColNum)
                        {
                            // Only the column being dragged vertically is shifted. With 4 rows,
                            // row 0 and dragRows 1 read from (0 + 4 - 1) % 4 = 3.
                            unitRow += playerFieldController.Rows - dragRows;
                            unitRow %= playerFieldController.Rows;
                        }
                        if (playerFieldController.CanUnitAttack(unitCol, unitRow))
                        {
                            // The attack check and the unit fetch both use the shifted column
                            // and the shifted row.
                            currentPlayerUnit = playerFieldController.GetUnit(unitCol, unitRow) as PlayerUnit;
                            if (currentPlayerUnit != null)
                            {
                                playerStrength = currentPlayerUnit.GetAttackValue();
                            }
                        }
                    }
                }
                if (currentEnemyUnit == null)
                {
                    MagicFire magicWall = enemyFieldController.GetMagicWall(enemyCol, row);
                    if (magicWall != null)
                    {
                        // A wall does not stop the scan. Its colour is recorded once and then
                        // applies to every later enemy in this row.
                        if (!magicWallColors.Contains(magicWall.Color))
                        {
                            magicWallColors.Add(magicWall.Color);
                        }
                        enemyCol++;
                    }
                    else
                    {
                        currentEnemyUnit = enemyFieldController.GetUnit(enemyCol, row);
                        if (currentEnemyUnit != null)
                        {
                            // Dead or frozen enemies are skipped. When enemy hints are on, any
                            // kill hint they carry is cleared.
                            if (!currentEnemyUnit.IsAlive() || currentEnemyUnit.Frozen)
                            {
                                if (updateEnemyHints)
                                {
                                    HighlightEnemyUnit(currentEnemyUnit, false);
                                }
                                currentEnemyUnit = null;
                            }
                        }
                        if (currentEnemyUnit != null)
                        {
                            enemyStrength = currentEnemyUnit.GetAttackValue();
                        }
                        else
                        {
                            enemyCol++;
                        }
                    }
                }
                else
                {
                    // An enemy is waiting but the player columns are used up, so the row can't be
                    // cleared. enemyCol still points at this enemy, so the clean-up after the loop
                    // also removes its hint.
                    if (currentPlayerUnit == null)
                    {
                        allEnemiesKilled = false;
                        break;
                    }
                    // Once any wall has been passed, an attacker may fight only if its colour
                    // equals every recorded wall colour. Otherwise it is discarded without hurting
                    // the enemy; after two walls of different colours, no attacker gets through.
                    if (magicWallColors.Count > 0 && magicWallColors.Exists(item => item != currentPlayerUnit.Color()))
                    {
                        currentPlayerUnit = null;
                        playerStrength = 0;
                    }
                    else
                    {
                        TestAttackEnemyUnit(currentPlayerUnit, currentEnemyUnit, ref playerStrength, ref enemyStrength);
                        // An exchange can spend both sides at once, in which case both are
                        // discarded and the next pass fetches a new pair.
                        if (playerStrength <= 0)
                        {
                            currentPlayerUnit = null;
                        }
                        if (enemyStrength <= 0)
                        {
                            if (updateEnemyHints)
                            {
                                HighlightEnemyUnit(currentEnemyUnit, true);
                            }
                            currentEnemyUnit = null;
                            enemyCol++;
                        }
                    }
                }
            }
            // A cleared row lights its player units. Otherwise the row is unlit, and every enemy
            // from the one left standing to the end of the row loses its kill hint.
            if (allEnemiesKilled)
            {
                HighlightPlayerRow(row, true, moveColNum, dragRows, dragCols);
            }
            else
            {
                HighlightPlayerRow(row, false, moveColNum, dragRows, dragCols);
                for (; enemyCol < enemyFieldController.Cols; enemyCol++)
                {
                    EnemyUnit enemy = enemyFieldController.GetUnit(enemyCol, row);
                    if (enemy != null)
                    {
                        HighlightEnemyUnit(enemy, false);
                    }
                }
            }
        }

        private void HighlightEnemyUnit(EnemyUnit unit, bool highlight)
        {
            unit.ShowKillHint(highlight);
        }

        /// <summary>
        /// Does nothing before tutorial 6. With showHighlight true, a unit lights only if its world
        /// position still maps to this row and it can attack at the drag-shifted cell; every other
        /// unit is switched off.
        /// </summary>
        private void HighlightPlayerRow(int row, bool showHighlight, int moveCol = -1, int dragRows = 0, int dragCols = 0)
        {
            if (TutorialMain.Instance.TutorialNumber < 6)
            {
                return;
            }
            for (int col = 0; col < playerFieldController.Cols; col++)
            {
                int unitRow = row;
                int unitCol = col;
                if (dragCols != 0)
                {
                    unitCol += playerFieldController.Cols + dragCols;
                    unitCol %= playerFieldController.Cols;
                }
                if (unitCol == moveCol)
                {
                    unitRow += playerFieldController.Rows - dragRows;
                    unitRow %= playerFieldController.Rows;
                }
                PlayerUnit unit = playerFieldController.GetUnit(col, unitRow) as PlayerUnit;
                if (unit != null)
                {
                    if (showHighlight && playerFieldController.GetRowByPosition(unit.transform.position) == row)
                    {
                        unit.ShowBackFire(showHighlight && playerFieldController.CanUnitAttack(unitCol, unitRow));
                    }
                    else
                    {
                        unit.ShowBackFire(false);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves one exchange in place. Against a wizard, a default-coloured enemy or an enemy
        /// of the attacker's colour, each side loses the other's strength: player 5 against enemy 3
        /// leaves enemy -2 (killed) and player 2. Against any other colour only the attacker loses
        /// strength: player 5 against enemy 3 leaves player 2 and enemy 3.
        /// </summary>
        private void TestAttackEnemyUnit(PlayerUnit playerUnit, EnemyUnit enemyUnit, ref int playerUnitStrengthLeft, ref int enemyUnitStrengthLeft)
        {
            if (enemyUnit is WizardUnit || enemyUnit.Color() == default(PlayerUnitData.Color) || playerUnit.Color() == enemyUnit.Color())
            {
                // The enemy's strength is saved first because the next line overwrites it, and the
                // player's loss must use the value from before the hit.
                int enemyStrength = enemyUnitStrengthLeft;
                enemyUnitStrengthLeft = enemyUnitStrengthLeft - playerUnitStrengthLeft;
                playerUnitStrengthLeft = playerUnitStrengthLeft - enemyStrength;
            }
            else
            {
                playerUnitStrengthLeft = playerUnitStrengthLeft - enemyUnitStrengthLeft;
            }
        }

        /// <summary>
        /// Yields once, so the whole-field highlight is sent on a later frame than the row
        /// highlight whose completion started this coroutine.
        /// </summary>
        private IEnumerator PlayAllUnitsHighlightedTutorial()
        {
            yield return true;
            TutorialMain.Instance.SendEventHighlightWithMessage(playerFieldController.gameObject, Camera.main, null, default(Rect), true, 0f);
        }
    }
}
