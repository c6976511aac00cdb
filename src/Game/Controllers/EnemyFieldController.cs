/*
 * Runs the enemy half of the battlefield. It builds unit and magic-fire objects from an EnemyField
 * model into two column-by-row grids, then keeps those grids, the model's cell effects and
 * on-screen positions in step as attacks, boosters and bosses reshuffle cells. InitializeField
 * must run first, since the other members read the grids and the model it fills. After a lost
 * attack, OnAttackLose updates the model, slides survivors left, may start orc-boss jumps, and
 * raises readyForNextRound once timed callbacks or boss movement end. Boosters are chosen through
 * SetBooster, targeted by clicks while dragMode is SELECT_UNIT, and carried out in ApplyBooster,
 * the listener SetBooster registers.
 */
namespace Game.Controllers
{
    using System.Linq;
    using System.Collections.Generic;

    using UnityEngine;

    using DG.Tweening;

    using Game.Base;
    using Game.Behaviour;
    using Game.Base.Units;
    using Game.Base.Boosters;
    using Game.Base.Configs;
    using Game.Base.Confgis;
    using Game.UI.Dialogs;

    /// <summary>
    /// Spacing, zOffsetOnRow, drag state, readyForNextRound and the cell-from-position helpers used
    /// here are not declared in this class and come from FieldController.
    /// </summary>
    public class EnemyFieldController : FieldController
    {
        #region PROPERTIES

        /// <summary>
        /// World-size estimate of the occupied field. InitializeField sets it from all columns, and
        /// OnAttackLose narrows it to the rightmost live column.
        /// </summary>
        public Vector2 FieldSize
        {
            get
            {
                return fieldSize;
            }
        }

        /// <summary>
        /// Grid dimensions come straight from the model, so they are only valid after
        /// InitializeField assigns fieldModel.
        /// </summary>
        public override int Cols
        {
            get
            {
                return fieldModel.Cols;
            }
        }

        public override int Rows
        {
            get
            {
                return fieldModel.Rows;
            }
        }

        public bool Win
        {
            get
            {
                return fieldModel.Win;
            }
        }

        public int UnitsCount
        {
            get
            {
                return fieldModel.UnitsCount;
            }
        }

        #endregion

        #region METHODS

        public void InitializeField(EnemyField fieldModel)
        {
            this.fieldModel = fieldModel;

            // Создаем поле с помощью префабов.
            Vector3 localPosition = transform.position;
            // Fixed depth for the unit layer; MoveOrcBossUnits rebuilds the same -200 base when it
            // computes an empty cell's position.
            localPosition.z = -200;
            float _minY = localPosition.y;

            units = new EnemyUnit[Cols, Rows];
            magicWalls = new MagicFire[Cols, Rows];

            for (int col = 0; col < fieldModel.Cols; col++)
            {
                // Each column restarts y at the field origin, and x and y are stepped before use.
                // Cell (col,row) therefore sits at origin x + spacingHorizontal*(col+1) and y -
                // spacingVertical*(row+1); with spacings 2 and 1.5, cell (3,1) lands 8 right and 3
                // below the origin.
                localPosition.y = transform.position.y;
                localPosition.x += spacingHorizontal;

                for (int row = 0; row < fieldModel.Rows; row++)
                {
                    localPosition.y -= spacingVertical;

                    UnitData unitData = fieldModel.GetUnitData(col, row);

                    // Создаем юнита.
                    if (unitData != null)
                    {
                        EnemyUnit enemy = Game.Base.UnitFactory.CreateEnemyUnit(unitData);
                        enemy.transform.position = localPosition + new Vector3( 0f, 0f, zOffsetOnRow * row);
                        enemy.transform.parent = transform;

                        units[col, row] = enemy;

                        if ( fieldModel.nightField)
                        {
                            enemy.SetNight(true);
                        }

                        if (_minY > localPosition.y)
                        {
                            _minY = localPosition.y;
                        }

                        // Skeleton bosses receive the camera controller here, so SetCamera has to
                        // be called before InitializeField for them to get a non-null reference.
                        var boss = enemy as SkeletonUnitBoss;
                        if (boss != null)
                        {
                            boss.SetCamera(cameraController);
                        }
                    }

                    // Called for every cell, occupied or not; only magic-wall effects produce a
                    // MagicFire object.
                    SetMagicWall(fieldModel.GetCellEffect(col, row), col, row);
                }
            }

            localPosition.y = _minY;

            // The model raises MagicWallRemoved to drop a wall object; OnDestroy unsubscribes the
            // same handler.
            fieldModel.MagicWallRemoved += RemoveMagicWall;

            // Example: Cols 12, Rows 3 and spacingHorizontal 1.5 give (21, 7.5). Both axes are
            // scaled by the horizontal spacing and padded by two cells.
            fieldSize = new Vector2(spacingHorizontal * (Cols + 2), spacingHorizontal * (Rows + 2));

            // Snapshot that OnAttackLose compares against to tell whether the attack removed any
            // unit.
            unitsOnRoundStart = fieldModel.UnitsCount;
        }

        void OnDestroy()
        {
            fieldModel.MagicWallRemoved -= RemoveMagicWall;
        }

        public override void OnAttackWin() { }

        /// <summary>
        /// Two paths. If the unit count is unchanged and no boss is on the field, nothing moves and
        /// only frozen units thaw. Otherwise the model is updated, survivors slide left, and orc
        /// bosses may jump before the round is marked ready.
        /// </summary>
        public override void OnAttackLose()
        {
            // unitsWasFrozen is set by ApplyFreezeBooster; in this early path it is the only
            // reason to touch the grid.
            if (fieldModel.UnitsCount == unitsOnRoundStart && fieldModel.BossesCount == 0)
            {
                if (unitsWasFrozen)
                {
                    for (int row = 0; row < Rows; row++)
                    {
                        for (int col = 0; col < Cols; col++)
                        {
                            if (units[col, row] != null && units[col, row].IsAlive())
                            {
                                units[col, row].SetFreeze(false);
                            }
                        }
                    }
                }

                // Helpers.Invoke delays the flag by the attack wait time, so the next round waits
                // for attack animations to settle.
                Helpers.Invoke(() =>
                {
                    readyForNextRound = true;
                }, Settings.GetTimingSettings().waitAfterAttack);

                return;
            }

            // Cleared first, so the round stays not ready while the delayed callback below or
            // orc-boss movement is pending.
            readyForNextRound = false;

            // Runs before the count is re-snapshotted, so unitsOnRoundStart reflects the model
            // after its update.
            fieldModel.UpdateAfterAttack();

            unitsOnRoundStart = fieldModel.UnitsCount;

            // анимации оживания юнитов, если они есть
            float _animTime = 0.0f;

            // анимации возвратных движений юнитов, если они есть
            for (int row = 0; row < Rows; row++)
            {
                // Columns are walked left to right, so units further left settle first. A cell
                // vacated by a moved unit then counts as empty for the units to its right.
                for (int col = 0; col < Cols; col++)
                {
                    if (units[col, row] != null && units[col, row].IsAlive())
                    {
                        units[col, row].SetFreeze(false);

                        var undeadUnit = units[col, row] as UndeadUnit;
                        if (undeadUnit != null)
                        {
                            // _animTime is overwritten on each match, so the extra delay comes
                            // from the last immortal undead or skeleton boss met in
                            // row-then-column order.
                            if (undeadUnit.Immortal || undeadUnit is SkeletonUnitBoss)
                            {
                                _animTime = undeadUnit.DelayBeforeRevive + undeadUnit.ReviveTime;
                            }
                        }

                        // Sliding counts contiguous empty cells to the left, then backs off while
                        // the destination is static. Example: a unit at column 4, with columns 3
                        // and 2 empty and column 1 alive, gets 2. If column 2 holds a magic wall
                        // it backs off to 1 and lands in column 3.
                        if (units[col, row].CanMoveAfterAttack())
                        {
                            int freeCellCount = 0;
                            for (int i = col - 1; i >= 0; i--)
                            {
                                if (CellEmpty(i, row))
                                {
                                    freeCellCount++;
                                }
                                else
                                {
                                    break;
                                }
                            }

                            // With no room the unit stays and only plays its attack-end animation;
                            // col minus zero is its own cell.
                            if (freeCellCount == 0)
                            {
                                units[col - freeCellCount, row].PlayAttackEnd();
                            }
                            else
                            {
                                // Stops at zero, so a run of static cells reaching the unit itself
                                // leaves it in place.
                                while (freeCellCount > 0 && StaticUnit(col - freeCellCount, row))
                                {
                                    freeCellCount--;
                                }

                                if (freeCellCount <= 0)
                                {
                                    units[col - freeCellCount, row].PlayAttackEnd();
                                }
                                else
                                {
                                    // The grid is updated at once while the tween runs, so later
                                    // cells in the same pass already see the new layout.
                                    units[col - freeCellCount, row] = units[col, row];
                                    units[col, row] = null;

                                    if (units[col - freeCellCount, row] != null)
                                    {
                                        // Captured in a local so the completion callback still
                                        // reaches this unit if the grid cell changes again.
                                        EnemyUnit unit = units[col - freeCellCount, row];
                                        // Only x is tweened, by freeCellCount spacings; y and z
                                        // stay because the unit keeps its row.
                                        units[col - freeCellCount, row].transform.DOMoveX( units[col - freeCellCount, row].transform.position.x - freeCellCount * spacingHorizontal, moveTime).OnComplete(() =>
                                        {
                                            unit.PlayAttackEnd();
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Fires after the attack wait plus any revive animation time. With an orc boss
            // present, readiness passes to OrcBossMoveComplete instead.
            Helpers.Invoke(() =>
            {
                if (fieldModel.OrcBossOnField)
                {
                    MoveOrcBossUnits();
                }
                else
                {
                    readyForNextRound = true;
                }
            }, Settings.GetTimingSettings().waitAfterAttack + _animTime);

            // обновляем размер поля после атаки
            int maxCol = 0;
            for (int row = 0; row < Rows; row++)
            {
                for (int col = 0; col < Cols; col++)
                {
                    EnemyUnit unit = units[col, row];

                    var undeadUnit = unit as UndeadUnit;

                    bool immortal = false;

                    if (undeadUnit != null)
                    {
                        immortal = undeadUnit.Immortal;
                    }

                    // maxCol starts at 0 and only grows, so it ends as the highest column holding
                    // a living or immortal unit; with nothing beyond column 0 it stays 0.
                    if (col > maxCol && unit != null)
                    {
                        if (unit.IsAlive() || immortal)
                        {
                            maxCol = col;
                        }
                    }
                }
            }

            // Turns the index into a column count: a rightmost live unit at column 5 gives 6 and a
            // width of spacingHorizontal*8.
            maxCol++;

            fieldSize = new Vector2(spacingHorizontal * (maxCol + 2), spacingHorizontal * (Rows + 2));
        }

        /// <summary>
        /// Raw grid access: returns null for empty cells and may return dead units. Indices must
        /// lie within Cols and Rows.
        /// </summary>
        public EnemyUnit GetUnit(int col, int row)
        {
            return units[col, row];
        }

        // Выбираем нового юнита на клетке. Индикатор указывает на этого юнита.
        public EnemyUnit GetNewUnitForTutorial(out GameObject[] highlightObjects)
        {
            // Scans columns from the rightmost leftwards and rows from the top, taking the first
            // unit flagged TutorialNeeded. col is declared outside the loop, so it still holds
            // that unit's column afterwards.
            List<GameObject> objects = new List<GameObject>();

            EnemyUnit unit = null;

            int col = Cols - 1;
            for (; col >= 0; col--)
            {
                for (int row = 0; row < Rows; row++)
                {
                    unit = units[col, row];
                    if (unit != null && unit.TutorialNeeded)
                    {
                        break;
                    }
                    else
                    {
                        unit = null;
                    }
                }
                if (unit != null)
                {
                    break;
                }
            }

            // The chosen unit heads the list. Undead and necromancer units add the unit in row 2
            // of a fixed or the same column; wizards replace the list with two magic walls at
            // fixed cells.
            objects.Add(unit.gameObject);
            if (unit is UndeadUnit)
            {
                objects.Add(GetUnit(14, 2).gameObject);
            }
            else if (unit is NecromancerUnit)
            {
                objects.Add(GetUnit(col, 2).gameObject);
            }
            else if (unit is WizardUnit)
            {
                objects.Clear();
                objects.Add(magicWalls[12, 0].gameObject);
                objects.Add(magicWalls[13, 2].gameObject);

            }
            highlightObjects = objects.ToArray();
            return unit;
        }

        /// <summary>
        /// A player unit passes a cell with no effect or a wall of its own colour; any other effect
        /// blocks. Example: MAGIC_WALL_RED stops a BLUE unit but lets a RED one through.
        /// </summary>
        public bool PlayerUnitCanPass(int col, int row, PlayerUnitData.Color unitColor)
        {
            CellType cellEffect = fieldModel.GetCellEffect(col, row);
            if (cellEffect == CellType.NONE)
            {
                return true;
            }
            if (cellEffect == CellType.MAGIC_WALL_BLUE && unitColor == PlayerUnitData.Color.BLUE)
            {
                return true;
            }
            if (cellEffect == CellType.MAGIC_WALL_RED && unitColor == PlayerUnitData.Color.RED)
            {
                return true;
            }
            if (cellEffect == CellType.MAGIC_WALL_GREEN && unitColor == PlayerUnitData.Color.GREEN)
            {
                return true;
            }
            if (cellEffect == CellType.MAGIC_WALL_YELLOW && unitColor == PlayerUnitData.Color.YELLOW)
            {
                return true;
            }
            if (cellEffect == CellType.MAGIC_WALL_PURPLE && unitColor == PlayerUnitData.Color.PURPLE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null for cells without a wall.
        /// </summary>
        public MagicFire GetMagicWall(int col, int row)
        {
            return magicWalls[col, row];
        }

        /// <summary>
        /// Selecting the booster type already active toggles it off, and a different type cancels
        /// the old booster and takes over. Only a newly taken booster gets ApplyBooster registered,
        /// and dragMode switches to SELECT_UNIT so clicks pick targets.
        /// </summary>
        public void SetBooster(EnemyFieldBooster booster)
        {
            if (currentBooster == null)
            {
                booster.AddBoosterApplyListener(ApplyBooster);
                currentBooster = booster;
                dragMode = DragMode.SELECT_UNIT;
            }
            else
            {
                currentBooster.Cancel();
                if (currentBooster.Type != booster.Type)
                {
                    booster.AddBoosterApplyListener(ApplyBooster);
                    currentBooster = booster;
                    dragMode = DragMode.SELECT_UNIT;
                }
                else
                {
                    currentBooster = null;
                    dragMode = DragMode.DRAG_UNITS;
                }
            }

            // Meteors need no target click. Input is blocked, targets are chosen at random here,
            // and the finish handlers restore input and drag mode.
            if (booster.Type == BoosterType.METEORS)
            {
                BlockAllInput();

                List<KeyValuePair<Vector3, CellIndex>> unitsList = new List<KeyValuePair<Vector3, CellIndex>>();

                // Fill list with meteors targets...
                for (int row = 0; row < Rows; row++)
                {
                    // Each living unit becomes a candidate once; its position is the unit's bottom
                    // shifted one step in z.
                    for (int col = Cols - 1; col >= 0; col--)
                    {
                        if (units[col, row] != null && units[col, row].IsAlive())
                        {
                            unitsList.Add(new KeyValuePair<Vector3, CellIndex>(units[col, row].UnitBottom - new Vector3(0, 0, 1), new CellIndex(col, row)));
                        }
                    }
                }

                MeteorsBooster meteorsBooster = booster as MeteorsBooster;
                // Deaths are reported back by cell, so the field kills the matching grid unit
                // instantly.
                meteorsBooster.AddUnitKilledHandler((int col, int row) => { units[col, row].KillInstantly(); });
                meteorsBooster.AddFinishedHandler(AllowAllInput);

                // Fire meteors...
                while (!meteorsBooster.Ready())
                {
                    // Picks distinct random targets until the booster reports Ready. If Ready
                    // needs more picks than there are living units, all of them are picked and
                    // ForceApply then runs.
                    if (unitsList.Count == 0)
                    {
                        meteorsBooster.ForceApply();
                        break;
                    }

                    int randomIndex = UnityEngine.Random.Range(0, unitsList.Count);
                    CellIndex cell = unitsList[randomIndex].Value;
                    meteorsBooster.PickUnit(cell.col, cell.row, unitsList[randomIndex].Key);
                    unitsList.RemoveAt(randomIndex);
                }

                // Returns the field to normal dragging when the meteor run finishes, alongside the
                // AllowAllInput handler registered above.
                meteorsBooster.AddFinishedHandler(() =>
                {
                    currentBooster = null;
                    dragMode = DragMode.DRAG_UNITS;
                });
            }
            else if (booster.Type == BoosterType.STUN)
            {
                ((StunBooster)booster).SetTargetXPosition(GetXByColNumber(0));
            }
        }

        /// <summary>
        /// Has no effect without an active booster; otherwise cancels it and returns to dragging
        /// units.
        /// </summary>
        public void CancelBooster()
        {
            if (currentBooster != null)
            {
                currentBooster.Cancel();
                currentBooster = null;
                dragMode = DragMode.DRAG_UNITS;
            }
        }

        /// <summary>
        /// Fills both lists in matching order with up to unitsCount distinct living units chosen at
        /// random, each paired with its bottom point shifted one step in z. Stops early once every
        /// living unit is taken.
        /// </summary>
        public void GetRandomUnits(out List<CellIndex> unitsIndices, out List<Vector3> unitsPositions, int unitsCount)
        {
            List<KeyValuePair<Vector3, CellIndex>> unitsList = new List<KeyValuePair<Vector3, CellIndex>>();
            unitsIndices = new List<CellIndex>();
            unitsPositions = new List<Vector3>();

            // Fill list with meteors targets...
            for (int row = 0; row < Rows; row++)
            {
                for (int col = Cols - 1; col >= 0; col--)
                {
                    if (units[col, row] != null && units[col, row].IsAlive())
                    {
                        unitsList.Add(new KeyValuePair<Vector3, CellIndex>(units[col, row].UnitBottom - new Vector3(0, 0, 1), new CellIndex(col, row)));
                    }
                }
            }

            for (int count = 0; count < unitsCount; count++)
            {
                int randomIndex = UnityEngine.Random.Range(0, unitsList.Count);
                CellIndex cell = unitsList[randomIndex].Value;
                Vector3 pos = unitsList[randomIndex].Key;
                unitsIndices.Add(cell);
                unitsPositions.Add(pos);
                unitsList.RemoveAt(randomIndex);
                if (unitsList.Count == 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Ignores empty cells and units that are already dead.
        /// </summary>
        public void KillUnit(CellIndex index)
        {
            EnemyUnit unit = units[index.col, index.row];
            if (unit != null && unit.IsAlive())
            {
                unit.KillInstantly();
            }
        }

        /// <summary>
        /// Re-enables booster target selection, which CellClicked refuses while dragBlocked is set.
        /// </summary>
        public override void OnAttackStarted()
        {
            base.OnAttackStarted();

            dragBlocked = false;
        }

        /// <summary>
        /// Cells a sliding unit may not land on: any cell with a magic wall, or one holding an ogre
        /// boss.
        /// </summary>
        public bool StaticUnit(int col, int row)
        {
            if (magicWalls[col, row] != null)
            {
                return true;
            }

            if (units[col, row] is OgreBossUnit)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only for tutorial 9, steps 4 to 6. The unit at (6,2) is parented under the unit at (5,0)
        /// while the highlight is sent, then returned under the first unit's parent. The last
        /// argument is false only on step 4.
        /// </summary>
        public void TriggerTutorial()
        {
            if (TutorialMain.Instance.TutorialNumber == 9)
            {
                if (TutorialMain.Instance.TutorialStep == 4 || TutorialMain.Instance.TutorialStep == 5 || TutorialMain.Instance.TutorialStep == 6)
                {
                    GameObject unit = units[5, 0].gameObject;
                    GameObject objectToLink = units[6, 2].gameObject;
                    objectToLink.transform.parent = unit.transform;
                    TutorialMain.Instance.SendEventHighlightWithMessage(unit, Camera.main, null, new Rect(), TutorialMain.Instance.TutorialStep != 4);
                    objectToLink.transform.parent = unit.transform.parent;
                }
            }
        }

        /// <summary>
        /// Stored for boss units: InitializeField passes it to skeleton bosses and MoveOrcBossUnits
        /// passes it to orc bosses.
        /// </summary>
        public void SetCamera(CameraController cameraController)
        {
            this.cameraController = cameraController;
        }

        /// <summary>
        /// Clicks do nothing before tutorial 9 step 4. With a booster in selection mode, a click
        /// picks or rejects a target and stops there; otherwise a click on a unit or wall opens its
        /// description dialog.
        /// </summary>
        protected override void CellClicked(int col, int row)
        {
            base.CellClicked(col, row);

            if (TutorialMain.Instance.TutorialNumber < 9 || (TutorialMain.Instance.TutorialNumber == 9 && TutorialMain.Instance.TutorialStep < 4))
            {
                return;
            }

            if (currentBooster != null && dragMode == DragMode.SELECT_UNIT && !dragBlocked)
            {
                // Clicks outside the grid end the selection with SelectionFailed and drop the
                // booster.
                if (col >= 0 && row >= 0 && col < Cols && row < Rows)
                {
                    EnemyUnit potentialTarget = units[col, row];
                    if (potentialTarget != null && potentialTarget.IsAlive())
                    {
                        // Rejections keep the booster active. Freeze skips a unit already frozen,
                        // and stun skips column 0, which is where ApplyStunBooster moves the
                        // stunned column.
                        if (currentBooster.Type == BoosterType.FREEZE && potentialTarget.Frozen)
                        {
                            currentBooster.ResetSelection();
                            return;
                        }
                        if (currentBooster.Type == BoosterType.STUN && col == 0)
                        {
                            currentBooster.ResetSelection();
                            return;
                        }
                        currentBooster.PickUnit(col, row);
                    }
                    else if (currentBooster.Type == BoosterType.STUN)
                    {
                        // Stun may also target a column through an empty or dead cell, unless the
                        // current selection sits in column 0.
                        if (currentBooster.SelectedCol == 0)
                        {
                            currentBooster.ResetSelection();
                        }
                        else
                        {
                            currentBooster.PickUnit(col, row);
                        }
                    }
                }
                else
                {
                    currentBooster.SelectionFailed();
                    dragMode = DragMode.DRAG_UNITS;
                    currentBooster = null;
                }
                return;
            }

            // Отображать диалоговое окно при нажатии на юнооч подсказки.
            EnemyUnit unit = units[col, row];
            if (unit != null)
            {
                // Clicking a unit completes tutorial 9 step 4 before its description opens.
                if (TutorialMain.Instance.TutorialNumber == 9 && TutorialMain.Instance.TutorialStep == 4)
                {
                    TutorialMain.Instance.CompleteStep();
                }
                var data = new DescriptionDialogData(unit.GetDescriptionParams());
                DescriptionDialog dialog = DialogsController.CreateDescriptionDialog();
                dialog.InitializeWithData(data);
                dialog.Show();
            }
            else if (magicWalls[col, row] != null)
            {
                // The wall description comes from the effects settings, with this wall's particle
                // prefab, local position and description key filled in.
                EffectsDescriptions effectsDescriptions = Settings.GetEffectsDescriptions();
                DescriptionParams magicWallDescription = effectsDescriptions.magicWallDescription;
                magicWallDescription.Prefab = magicWalls[col, row].FireParticlesBase.gameObject;
                magicWallDescription.localPosition = magicWalls[col, row].FireParticlesBase.transform.localPosition;
                magicWallDescription.descriptionKey = magicWalls[col, row].DescriptionKey;
                var data = new DescriptionDialogData(magicWallDescription);
                DescriptionDialog dialog = DialogsController.CreateDescriptionDialog();
                dialog.InitializeWithData(data);
                dialog.Show();
            }
        }

        /// <summary>
        /// While a booster is choosing targets, any drag hides the selection border; dragging does
        /// nothing else here.
        /// </summary>
        protected override void OnFieldDrag(Vector2 previousMousePosition, Vector2 newMousePosition)
        {
            if (dragMode == DragMode.SELECT_UNIT && currentBooster != null)
            {
                currentBooster.HideSelectionBorder();
            }
        }

        /// <summary>
        /// On press in selection mode, previews the target. Stun outlines the whole column, taking
        /// the unit in each row or else its wall. Other boosters frame a living unit, and a press
        /// off the grid hides the border.
        /// </summary>
        protected override void MouseDown()
        {
            base.MouseDown();
            if (dragMode == DragMode.SELECT_UNIT)
            {
                Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                int col = GetColByPosition(mousePosition);
                int row = GetRowByPosition(mousePosition);

                if (col >= 0 && row >= 0 && col < Cols && row < Rows)
                {
                    if (currentBooster.Type == BoosterType.STUN)
                    {
                        List<Transform> targets = new List<Transform>();
                        for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
                        {
                            if (units[col, rowIndex] != null)
                            {
                                targets.Add(units[col, rowIndex].transform);
                            }
                            else if (magicWalls[col, rowIndex] != null)
                            {
                                targets.Add(magicWalls[col, rowIndex].transform);
                            }
                        }
                        ((StunBooster)currentBooster).SelectMultipleUnits(targets);
                    }
                    else
                    {
                        if (units[col, row] != null && units[col, row].IsAlive())
                        {
                            Vector3 targetzPos = units[col, row].transform.position;
                            // The border is placed one step lower in z than the unit itself.
                            targetzPos.z--;

                            currentBooster.ShowSelectionBorder(targetzPos);
                        }
                    }
                }
                else
                {
                    currentBooster.HideSelectionBorder();
                }
            }
        }

        /// <summary>
        /// Each orc boss leaves its cell and jumps RunCols columns right, clamped to the last
        /// column, into a different random row. It takes the cell of the nearest living unit at or
        /// left of that column and pushes the displaced unit rightwards along the row.
        /// </summary>
        private void MoveOrcBossUnits()
        {
            List<OrcBossUnit> bossList = new List<OrcBossUnit>();

            for (int row = 0; row < Rows; row++)
            {
                for (int col = 0; col < Cols; col++)
                {
                    EnemyUnit unit = units[col, row];
                    OrcBossUnit boss = unit as OrcBossUnit;

                    // A boss written into a later cell would be met again by this scan; the list
                    // limits each boss to one jump.
                    if (boss != null && !bossList.Contains(boss))
                    {
                        bossList.Add(boss);

                        // Cleared before the search, so the boss's old cell is free for units
                        // sliding in when it starts moving.
                        units[col, row] = null;

                        // Example: a boss at column 8 with RunCols 5 on a 12-column field targets
                        // column 11.
                        int targetCol = col + boss.RunCols;
                        if (targetCol >= Cols)
                        {
                            targetCol = Cols - 1;
                        }

                        int targetRow = row;

                        // Rerolls until the row differs, so the field needs at least two rows for
                        // this loop to end.
                        while (targetRow == row)
                        {
                            targetRow = UnityEngine.Random.Range(0, Rows);
                        }

                        EnemyUnit target = units[targetCol, targetRow];

                        // Searches leftward for a living unit to land on, passing over walls.
                        // The loop stops at column 0, so the target can still be null there.
                        while ((target == null || !target.IsAlive()) && targetCol > 0)
                        {
                            targetCol--;
                            target = units[targetCol, targetRow];
                        }

                        EnemyUnit targetUnit = target;

                        // The boss overwrites the landing cell, while targetUnit keeps the unit
                        // that stood there so it can be pushed right.
                        units[targetCol, targetRow] = boss;

                        // we need some reference to the camera, that we cant acquire on the prefab level
                        // and that is thus not accessible via FindWithTag irl (as it is an editor prefab)
                        boss.SetCamera(cameraController);
                        // With no living unit found, the boss moves to a computed cell position
                        // using InitializeField's formula. Column 0, row 2 gives x = origin +
                        // spacingHorizontal and y = origin - 3*spacingVertical.
                        Vector3 targetPosition = target != null ? target.transform.position : new Vector3(transform.position.x + spacingHorizontal * (targetCol + 1), transform.position.y - spacingVertical * (targetRow + 1), -200f + zOffsetOnRow * targetRow);
                        boss.Move(targetPosition, moveTime);

                        int newUnitCol = targetCol + 1;
                        float move = 0.0f;

                        // Push chain: each step right adds one spacing to move, and wall columns
                        // are skipped while move keeps growing. Example: a unit displaced from
                        // column 5, a wall at 6 and unit B at 7: it lands in 7 after a 2-spacing
                        // tween, and B continues from 8. The chain ends at an empty cell or the
                        // last column.
                        while (targetUnit != null && newUnitCol < Cols)
                        {
                            move += spacingHorizontal;

                            if (magicWalls[newUnitCol, targetRow] == null)
                            {
                                EnemyUnit temp = units[newUnitCol, targetRow];
                                units[newUnitCol, targetRow] = targetUnit;
                                targetUnit.transform.DOMoveX(targetUnit.transform.position.x + move,  moveTime);
                                targetUnit = temp;
                                move = 0.0f;
                            }

                            newUnitCol++;
                        }

                        // Handlers are attached after Move. OrcBossMoveStart slides units left and
                        // OrcBossMoveComplete marks the round ready.
                        boss.MoveComplete += OrcBossMoveComplete;
                        boss.MoveStart += OrcBossMoveStart;
                    }
                }
            }

        }

        /// <summary>
        /// Runs the same left-slide pass as OnAttackLose when a boss starts moving, so units fill
        /// cells the bosses vacated. Running tweens on a unit are killed first, so the new x tween
        /// does not compete with a push from MoveOrcBossUnits.
        /// </summary>
        private void OrcBossMoveStart()
        {
            for (int row = 0; row < Rows; row++)
            {
                for (int col = 0; col < Cols; col++)
                {
                    var unit = units[col, row];

                    if (unit != null && unit.IsAlive() && unit.CanMoveAfterAttack())
                    {
                        int freeCellCount = 0;

                        for (int i = col - 1; i >= 0; i--)
                        {
                            if (CellEmpty(i, row))
                            {
                                freeCellCount++;
                            }
                            else
                            {
                                break;
                            }
                        }

                        if (freeCellCount == 0)
                        {
                            units[col - freeCellCount, row].PlayAttackEnd();
                        }
                        else
                        {
                            while (freeCellCount > 0 && StaticUnit(col - freeCellCount, row))
                            {
                                freeCellCount--;
                            }

                            if (freeCellCount <= 0)
                            {
                                units[col - freeCellCount, row].PlayAttackEnd();
                            }
                            else
                            {
                                units[col - freeCellCount, row] = units[col, row];
                                units[col, row] = null;

                                if (units[col - freeCellCount, row] != null)
                                {
                                    EnemyUnit _unit = units[col - freeCellCount, row];
                                    DOTween.Kill(_unit.transform);
                                    units[col - freeCellCount, row].transform.DOMoveX(units[col - freeCellCount, row].transform.position.x - freeCellCount * spacingHorizontal, moveTime).OnComplete(() =>
                                    {
                                        _unit.PlayAttackEnd();
                                    });
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends the wait that OnAttackLose starts on fields with an orc boss.
        /// </summary>
        private void OrcBossMoveComplete()
        {
            readyForNextRound = true;
        }

        /// <summary>
        /// Invoked by the booster once applied. Each handled type advances an active booster
        /// tutorial step, and any type returns the field to unit dragging.
        /// </summary>
        private void ApplyBooster(EnemyFieldBooster booster)
        {
            if (booster.Type == BoosterType.LIGHTING)
            {
                if (TutorialMain.Instance.BoosterTutorialActive)
                {
                    TutorialMain.Instance.CompleteStep();
                }

                // Lightning kills the selected unit outright, with the effect placed at the unit's
                // bottom ten steps lower in z.
                Vector3 targetzPos = units[booster.SelectedCol, booster.SelectedRow].UnitBottom;
                targetzPos.z -= 10;

                GameObject lighting = GameObjectsPool.GetLightingObject();
                lighting.transform.position = targetzPos;
                units[booster.SelectedCol, booster.SelectedRow].KillInstantly();
            }
            else if (booster.Type == BoosterType.FREEZE)
            {
                if (TutorialMain.Instance.BoosterTutorialActive)
                {
                    TutorialMain.Instance.CompleteStep();
                }
                ApplyFreezeBooster(booster);
            }
            else if (booster.Type == BoosterType.STUN)
            {
                if (TutorialMain.Instance.BoosterTutorialActive)
                {
                    TutorialMain.Instance.CompleteStep();
                }
                ApplyStunBooster(booster);
            }

            currentBooster = null;
            dragMode = DragMode.DRAG_UNITS;
        }

        /// <summary>
        /// Moves the selected column to column 0 and shifts every column left of it one place
        /// right, updating units, walls and model cell effects. Example: with column 3 selected,
        /// columns 0, 1 and 2 move to 1, 2 and 3, and the old column 3 becomes column 0.
        /// </summary>
        private void ApplyStunBooster(EnemyFieldBooster booster)
        {
            float stunAnimationTime = 0.8f;

            int column = booster.SelectedCol;
            int targetCol = 0;

            // Stunned objects tween to column 0's x over a fixed 0.8 seconds, while shifted
            // columns use moveTime.
            float targetXpos = GetXByColNumber(targetCol) + spacingHorizontal;

            EnemyUnit[] rowColumnBackup = new EnemyUnit[Rows];
            MagicFire[] magicWallsBup = new MagicFire[Rows];
            CellType[] cellEffectsBup = new CellType[Rows];

            // Each row backs up either its unit or its wall, never both. A wall's effect is saved
            // and cleared in the model so the column can be rewritten.
            for (int i = 0; i < Rows; i++)
            {
                EnemyUnit stunnedUnit = units[column, i];
                if (stunnedUnit != null)
                {
                    stunnedUnit.transform.DOMoveX(targetXpos, stunAnimationTime);
                    units[column, i] = null;
                    rowColumnBackup[i] = stunnedUnit;
                    continue;
                }

                MagicFire stunnedWall = magicWalls[column, i];
                if (stunnedWall != null)
                {
                    stunnedWall.transform.DOMoveX(targetXpos, stunAnimationTime);
                    magicWalls[column, i] = null;
                    CellType cellType = fieldModel.GetCellEffect(column, i);
                    fieldModel.SetCellEffect(column, i, CellType.NONE);
                    cellEffectsBup[i] = cellType;
                    magicWallsBup[i] = stunnedWall;
                    continue;
                }
            }


            for (int row = 0; row < Rows; row++)
            {
                // Walks right to left so each source is read before it is overwritten. A living or
                // immortal unit clears any wall effect at its new cell, a wall carries its effect
                // along, and an empty or dead cell clears the destination. The next step or the
                // column-0 restore replaces unit sources left uncleared.
                for (int col = column - 1; col >= 0; col--)
                {
                    EnemyUnit unit = units[col, row];

                    UndeadUnit undead = unit as UndeadUnit;
                    bool immortal = false;
                    if (undead != null)
                    {
                        immortal = undead.Immortal;
                    }

                    if (unit != null && (unit.IsAlive() || immortal))
                    {
                        float unitTarget = GetXByColNumber(col + 1) + spacingHorizontal;
                        unit.transform.DOMoveX(unitTarget, moveTime);

                        units[col + 1, row] = units[col, row];
                        magicWalls[col + 1, row] = null;
                        fieldModel.SetCellEffect(col + 1, row, CellType.NONE);
                    }
                    else if (magicWalls[col, row] != null)
                    {
                        float wAllTarget = GetXByColNumber(col + 1) + spacingHorizontal;
                        magicWalls[col, row].transform.DOMoveX(wAllTarget, moveTime);

                        magicWalls[col + 1, row] = magicWalls[col, row];
                        fieldModel.SetCellEffect(col + 1, row, fieldModel.GetCellEffect(col, row));
                        magicWalls[col, row] = null;

                        fieldModel.SetCellEffect(col, row, CellType.NONE);
                        units[col + 1, row] = null;
                    }
                    else 
                    {
                        units[col + 1, row] = null;
                        magicWalls[col + 1, row] = null;
                        fieldModel.SetCellEffect(col + 1, row, CellType.NONE);
                    }
                }
            }

            // Column 0 receives the backed-up column; only rows that had a wall get their saved
            // effect back.
            for (int row = 0; row < Rows; row++)
            {
                units[0, row] = rowColumnBackup[row];
                magicWalls[0, row] = magicWallsBup[row];
                if (magicWallsBup[row] != null)
                {
                    fieldModel.SetCellEffect(targetCol, row, cellEffectsBup[row]);
                }
            }
        }

        /// <summary>
        /// Freezes every living unit of the selected unit's exact runtime type. WallUnit and
        /// ColorWallUnit count as one family, so picking either kind freezes both.
        /// </summary>
        private void ApplyFreezeBooster(EnemyFieldBooster booster)
        {
            EnemyUnit bossUnit = units[booster.SelectedCol, booster.SelectedRow];

            bool isWall = bossUnit is WallUnit || bossUnit is ColorWallUnit;

            for (int col = 0; col < Cols; col++)
            {
                for (int row = 0; row < Rows; row++)
                {
                    EnemyUnit unit = units[col, row];

                    if (unit == null || !unit.IsAlive())
                    {
                        continue;
                    }

                    if (isWall)
                    {
                        if (unit is WallUnit || unit is ColorWallUnit)
                        {
                            unit.SetFreeze(true);
                        }
                    }
                    else if (unit.GetType() == bossUnit.GetType())
                    {
                        units[col, row].SetFreeze(true);
                    }
                }
            }

            // Tells OnAttackLose to thaw units even after an attack that kills nothing.
            unitsWasFrozen = true;
        }

        /// <summary>
        /// Empty for sliding means a null cell, a dead unit that is not an immortal undead, or an
        /// ogre boss. Magic walls are not checked here; StaticUnit covers them.
        /// </summary>
        private bool CellEmpty(int col, int row)
        {
            UndeadUnit undeadUnit = units[col, row] as UndeadUnit;
            if (units[col, row] != null)
            {
                if (units[col, row] is OgreBossUnit)
                {
                    return true;
                }
                if (units[col, row].IsAlive() || (undeadUnit != null && undeadUnit.Immortal))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Maps a wall cell effect to its colour; any other effect leaves NONE and creates no
        /// object. The wall takes the cell's x and y offsets but not the unit layer's -200 depth.
        /// </summary>
        private void SetMagicWall(CellType cellType, int col, int row)
        {
            PlayerUnitData.Color color = PlayerUnitData.Color.NONE;
            switch (cellType)
            {
                case CellType.MAGIC_WALL_RED:
                    color = PlayerUnitData.Color.RED;
                    break;
                case CellType.MAGIC_WALL_GREEN:
                    color = PlayerUnitData.Color.GREEN;
                    break;
                case CellType.MAGIC_WALL_BLUE:
                    color = PlayerUnitData.Color.BLUE;
                    break;
                case CellType.MAGIC_WALL_YELLOW:
                    color = PlayerUnitData.Color.YELLOW;
                    break;
                case CellType.MAGIC_WALL_PURPLE:
                    color = PlayerUnitData.Color.PURPLE;
                    break;
            }
            if (color != PlayerUnitData.Color.NONE)
            {
                magicWalls[col, row] = GameObjectsPool.GetMagicFireObject(color);
                magicWalls[col, row].transform.position = transform.position + new Vector3(spacingHorizontal * (col + 1), -spacingVertical * (row + 1));
            }
        }

        /// <summary>
        /// Handler for the model's MagicWallRemoved event; it expects a wall object at that cell.
        /// </summary>
        private void RemoveMagicWall(int col, int row)
        {
            magicWalls[col, row].Remove();
            magicWalls[col, row] = null;
        }

        #endregion

        /// <summary>
        /// Duration of the slide and push tweens, passed to DOTween in seconds.
        /// </summary>
        [SerializeField]
        private float moveTime = 0.5f;

        private Game.Base.EnemyField fieldModel;

        /// <summary>
        /// Both grids are indexed [col, row] and sized from the model in InitializeField. A cell
        /// can keep a dead unit until something overwrites it.
        /// </summary>
        private EnemyUnit[,] units;
        private MagicFire[,] magicWalls;

        /// <summary>
        /// Booster waiting for a target, or null. SetBooster sets it; applying, cancelling, failed
        /// selection or the end of a meteor run clears it.
        /// </summary>
        private EnemyFieldBooster currentBooster;
        private CameraController cameraController;

        private Vector2 fieldSize;

        /// <summary>
        /// Unit count after the last model update, compared with the count after the next attack.
        /// </summary>
        private int unitsOnRoundStart;
        private bool unitsWasFrozen;
    }
}
