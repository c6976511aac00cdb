/*
 * Drives the player's side of the board, an 8 by 3 grid of unit GameObjects that mirrors a
 * PlayerField model cell by cell. It builds the views from the model and lets the player drag one
 * row sideways or one column up and down, with wraparound. On release it snaps the units to cells,
 * reorders its array and commits the move to the model. The model's events for matches, offsets
 * and new units are animated with DOTween, each step calling CheckMatches until nothing matches,
 * and then OnMoveEnd counts the move and reopens input. Awake must run before InitializeField,
 * which needs the arrays and the units parent that Awake creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game.Base;
using Game.Base.Boosters;
using Game.Base.Confgis;
using Game.Base.Configs;
using Game.Base.Quests;
using Game.Base.Units;
using Game.Behaviour;
using Game.Controllers.FieldHint;
using Game.UI.Dialogs;
using UnityEngine;
using DescriptionParams = Game.Base.Confgis.DescriptionParams;

namespace Game.Controllers
{
    /// <summary>
    /// After the units are created, each cell of units holds either a unit transform or a pooled
    /// dummy object, so GetComponent can run on any cell. Only ClearField and SendUnitToBonusScores
    /// leave null entries. Indexing is always [col, row], with row 0 at the top.
    /// </summary>
    public class PlayerFieldController : FieldController
    {
        
        /// <summary>
        /// Raised from DragUnitsVertically with the column and the whole rows dragged so far. The
        /// sign of dragDelta is flipped, so a drag toward higher row numbers (downward) gives a
        /// positive value.
        /// </summary>
        public delegate void ColDraggedDelegate(int colNum, int dragRows);

        /// <summary>
        /// Raised from DragUnitsHorizontally, only while the field has mist cells, with
        /// round(dragDelta / spacingHorizontal) as the column count.
        /// </summary>
        public delegate void RowDraggedDelegate(int rowNum, int dragCols);

        public delegate void UnitSelectedDelegate(Vector3 unitPosition);

        /// <summary>
        /// Invoked with the running move count moveNum, from OnUnitsMatched for a move that
        /// produced matches and from OnMoveEnd for a move that did not.
        /// </summary>
        public Action<int> FieldMove;
        public event ColDraggedDelegate ColDragged;
        public event RowDraggedDelegate RowDragged;
        public event Action UnitsPreparedForNewRound;
       /// <summary>
       /// Raised every time AllowAllInput runs and every time the model adds mist to a cell.
       /// </summary>
       public event Action FieldChanged;
        /// <summary>
        /// Seconds between a bonus unit arriving at its destination and its survived-unit effect in
        /// SendUnitToBonusScores.
        /// </summary>
        public static float DELAY_BEFORE_SURVIVED_UNIT_REMOVE = 2f;
        [SerializeField] private float pauseOnColoringBooster = 0.5f; //пауза между моментом применения бустера "покраска" и началом матчинга
        [SerializeField] private float delayBeforeNewUnits = 0.3f;    //задержка перед началом движения новых юнитов
        /// <summary>
        /// Indexed [col, row] like units. A cell is null when it has no mist.
        /// </summary>
        private GameObject[,] mistCells; //клетки с эффектом "туман"
        private NightLight[,] lightCells; //клетки с эффектом "ночь"
        /// <summary>
        /// View mirror of the model grid, allocated 8 by 3 in Awake. The model's Cols and Rows must
        /// match this, because many loops below use the literal bounds 8 and 3.
        /// </summary>
        private Transform[,] units;
        private bool dragStarted;
        /// <summary>
        /// World-space distance dragged along the current axis since the drag began. It is reset on
        /// MouseUp and whenever a drag frame bails out at the field edge.
        /// </summary>
        private float dragDelta;
        /// <summary>
        /// The row or column being dragged is chosen on the first drag frame (while dragStarted is
        /// false) and kept for the rest of that drag.
        /// </summary>
        private int dragRow;
        public int dragCol;
        private float[] rowHeights; // координаты строк поля
        /// <summary>
        /// Number of counted moves in the current matching phase; reset to 0 by RestartMatching.
        /// </summary>
        private int moveNum;
        private PlayerField fieldModel; //модель поля
        private bool wasFirstInitialization; //флаг - произошла ли первая инициализация при запуске арены. Нужен для того чтобы не перезаписворать размер поля
        /// <summary>
        /// Set only on the first InitializeField. Its width is the distance the units parent slides
        /// out in ClearField and back in on later initializations.
        /// </summary>
        private Rect rect; //размер поля
        public Rect Size
        {
            get { return rect; }
        }
        public bool HasLiveUnits
        {
            get
            {
                // True while the model still reports at least one unit left.
                return fieldModel.UnitsLeft > 0;
            }
        }

        /// <summary>
        /// Passed to every unit created afterwards, so units spawned later show the same arrow
        /// state as the existing ones.
        /// </summary>
        private bool helpActive;

        private PlayerFieldBooster currentBooster; // активный бустер
        /// <summary>
        /// While it is true, drag input is ignored in OnFieldDrag and MouseUp, and AllowAllInput
        /// leaves the hint off. CreateNewUnits and the undo coroutine clear it.
        /// </summary>
        private bool matchingEnded; // синхронизация со SplitUnitsRemoval в UIGameScene. UIGameScene сообщает когда SplitUnitsRemoval закончил удаление юнитов.
        /// <summary>
        /// Holds the most recent offset tween so that OnNewUnitsAdded can wait for it when no new
        /// units arrive. AllowAllInput and OnNewUnitsAdded clear it.
        /// </summary>
        private Tweener offsetTweener; // после оффсета нужно ждать появления новых юнитов, он создается для того чтобы контролировать момент их появления
        private Transform unitsParent;
        private bool movementPlaying; // идет ли движение в данный момент.  Используется для блокировки инпута по рядам (если движение идет, то инпут одного ряда не должен обрабатываться пока юниты перемещаются по другому ряду)

        private IPlayerFieldHint helperHint; // подсветка рядов и столбцов
        private bool roundWon;
        /// <summary>
        /// Set in MouseUp only for a real move outside tutorials 2 and 4. It is cleared once the
        /// move has been counted.
        /// </summary>
        private bool countMove; //то было ли движение - пользователь ходил или нет. Нужно для того чтобы правильно считать ходы и правильно обрабатывать проблему когда юнит начал ходить, но отменил движение и отпустил
        /// <summary>
        /// Becomes true on the first match of a move and for cleanse boosters. OnUnitsMatched uses
        /// it so a cascade of matches counts as one move, and OnMoveEnd uses it to call the model's
        /// OnMoveEnded even when countMove is false. OnMoveEnd resets it.
        /// </summary>
        private bool matchingWasOnLastMove;

        public bool MovementPlaying
        {
            get { return movementPlaying; }
        }

        /// <summary>
        /// Local offset of a mist object relative to its unit. It is taken from the first
        /// PlayerUnit that receives mist and reused for every later mist object.
        /// </summary>
        private Vector3? mistPosition;
        /// <summary>
        /// Also decides whether DragUnitsHorizontally raises RowDragged at all.
        /// </summary>
        private int mistCellsCount; // количество клеток с эффектом "туман"
        private QuestsEventSender questsEventSender;
        
        public override int Cols
        {
            get { return fieldModel.Cols; }
        }

        public override int Rows
        {
            get { return fieldModel.Rows; }
        }

        /// <summary>
        /// Marks the field active and allocates the fixed 8 by 3 arrays and the "units parent"
        /// container. Later code moves that container as a whole to slide all units in or out.
        /// </summary>
        private void Awake()
        {
            fieldActive = true;
            rowHeights = new float[3];
            for (int i = 0; i < rowHeights.Length; i++)
            {
                // Row numbers passed to GetYByRowNumber start at 1, so index 0 holds the y of row
                // 1.
                rowHeights[i] = GetYByRowNumber(i + 1);
            }

            units = new Transform[8, 3];
            mistCells = new GameObject[8, 3];
            lightCells = new NightLight[8, 3];
            unitsParent = new GameObject("units parent").transform;
            unitsParent.parent = transform;
            unitsParent.localPosition = Vector3.zero;

            // The only use in this class is OnUnitsMatched, which reports MATCH_KNIGHTS through
            // it.
            questsEventSender = new QuestsEventSender(new QuestEventType[1]);
        }

        /// <summary>
        /// Scripted setup for tutorial stage 2 (steps 5, 8, 9) and stage 4 (steps 3, 4). The
        /// pattern repeats: some units are briefly reparented under a "parent" unit so that one
        /// highlight covers them, the highlight is sent, and the old parents are restored. The hint
        /// units are then set, every cell is marked MATCHING_BLOCKER, and only the scripted cells
        /// are unblocked. The casts to TutorialHint only succeed when SetupInputController chose
        /// that hint, which happens for startup tutorials 2 and 4.
        /// </summary>
        public void TriggerTutorial(int tutorialStage, int tutorialStep)
        {
            if (tutorialStage == 2)
            {
                if (tutorialStep == 5)
                {
                    GameObject[] highlightedObjects = new GameObject[2];

                    //туториал на объединение юнитов
                    GameObject parentObject = units[0, 1].gameObject;
                    GameObject child = units[Cols - 2, 1].gameObject;
                    child.transform.parent = parentObject.transform;
                    // The child is shifted one cell right while grouped and shifted back once the
                    // highlight is sent, so its final position is unchanged.
                    child.transform.Translate(spacingHorizontal, 0f, 0f);

                    GameObject row3Parent = units[Cols - 1, 1].gameObject;
                    GameObject row3Child = units[Cols - 1, Rows - 1].gameObject;
                    row3Child.transform.parent = row3Parent.transform;

                    highlightedObjects[0] = parentObject;
                    highlightedObjects[1] = row3Parent;
                    Rect offset = new Rect();
                    offset.max = new Vector2(-50f, -100f);
                    TutorialMain.Instance.SendEventHighlightMultipleObjects(highlightedObjects, Camera.main, null, offset);

                    // The old parents must be restored after the highlight call. Otherwise the
                    // moved units would follow their temporary parent in later drags.
                    child.transform.parent = parentObject.transform.parent;
                    row3Child.transform.parent = row3Parent.transform.parent;
                    child.transform.Translate(-spacingHorizontal, 0f, 0f);

                    ((TutorialHint)helperHint).SetUnitsForHint(new[] {units[0, 1], units[1, 1], units[7, 2]});
                    helperHint.Enable();
                    for (int i = 0; i < Cols; i++)
                    {
                        for (int k = 0; k < Rows; k++)
                        {
                            // Every cell is blocked first, so after the cells below are reset to
                            // NONE only the scripted units can match.
                            fieldModel.SetCellEffect(i, k, CellType.MATCHING_BLOCKER);
                        }
                    }

                    fieldModel.SetCellEffect(6, 1, CellType.NONE);
                    fieldModel.SetCellEffect(7, 1, CellType.NONE);
                    fieldModel.SetCellEffect(7, 2, CellType.NONE);
                }
                else if (tutorialStep == 6)
                {
                    //туториал на перемещение юнита
                    Transform fromCol = units[7, 1];
                    Rect offset = new Rect();
                    offset.max = new Vector2(-50f, -100f);
                    TutorialMain.Instance.SendEventHighlightWithMessage(fromCol.gameObject, Camera.main, null, offset);
                }
                else if (tutorialStep == 8)
                {
                    //туториал на украшения
                    GameObject[] highlightedObjects = new GameObject[2];

                    GameObject parentObject = units[3, 1].gameObject;
                    GameObject child = units[5, 1].gameObject;
                    child.transform.parent = parentObject.transform;

                    GameObject row3Parent = units[4, 0].gameObject;
                    GameObject row3Child = units[4, 2].gameObject;
                    row3Child.transform.parent = row3Parent.transform;

                    highlightedObjects[0] = parentObject;
                    highlightedObjects[1] = row3Parent;
                    Rect offset = new Rect();
                    offset.max = new Vector2(-50f, -100f);
                    TutorialMain.Instance.SendEventHighlightMultipleObjects(highlightedObjects, Camera.main, null, offset);

                    child.transform.parent = parentObject.transform.parent;
                    row3Child.transform.parent = row3Parent.transform.parent;

                    ((TutorialHint)helperHint).SetUnitsForHint(new[] {units[3, 1], units[4, 0], units[5, 1]});
                    helperHint.Enable();
                    for (int i = 0; i < Cols; i++)
                    {
                        for (int k = 0; k < Rows; k++)
                        {
                            fieldModel.SetCellEffect(i, k, CellType.MATCHING_BLOCKER);
                        }
                    }

                    fieldModel.SetCellEffect(3, 1, CellType.NONE);
                    fieldModel.SetCellEffect(4, 1, CellType.NONE);
                    fieldModel.SetCellEffect(5, 1, CellType.NONE);
                }
                else if (tutorialStep == 9)
                {
                    //туториал на новые юниты
                    GameObject[] highlightedObjects = new GameObject[2];

                    GameObject parentObject = units[4, 1].gameObject;
                    GameObject child = units[5, 0].gameObject;
                    Vector3 tmpPos = parentObject.transform.position;
                    // units[4, 1] is moved onto units[4, 0]'s spot only for the highlight, and
                    // tmpPos restores it afterwards.
                    units[4, 1].position = units[4, 0].position;
                    child.transform.parent = parentObject.transform;

                    GameObject row3Parent = units[4, 0].gameObject;
                    GameObject row3Child = units[4, 2].gameObject;
                    row3Child.transform.parent = row3Parent.transform;

                    highlightedObjects[0] = parentObject;
                    highlightedObjects[1] = row3Parent;
                    Rect offset = new Rect();
                    offset.max = new Vector2(-50f, -100f);
                    TutorialMain.Instance.SendEventHighlightMultipleObjects(highlightedObjects, Camera.main, null, offset);
                    child.transform.parent = parentObject.transform.parent;
                    row3Child.transform.parent = row3Parent.transform.parent;
                    units[4, 1].position = tmpPos;

                    ((TutorialHint)helperHint).SetUnitsForHint(new[] {units[4, 0], units[5, 0], units[4, 2]});
                    helperHint.Enable();
                    for (int i = 0; i < Cols; i++)
                    {
                        for (int k = 0; k < Rows; k++)
                        {
                            fieldModel.SetCellEffect(i, k, CellType.MATCHING_BLOCKER);
                        }
                    }

                    fieldModel.SetCellEffect(4, 0, CellType.NONE);
                    fieldModel.SetCellEffect(5, 0, CellType.NONE);
                    fieldModel.SetCellEffect(4, 1, CellType.NONE);
                }
            }
            else if (tutorialStage == 4)
            {
                if (tutorialStep == 3)
                {
                    GameObject[] highlightedObjects = new GameObject[2];

                    // матчинг
                    GameObject parentObject = units[0, 0].gameObject;
                    GameObject child = units[2, 0].gameObject;
                    child.transform.Translate(-spacingHorizontal, 0f, 0f);
                    child.transform.parent = parentObject.transform;
                    
                    GameObject parentObject1 = units[1, 0].gameObject;
                    GameObject child1 = units[1, 2].gameObject;
                    child1.transform.parent = parentObject1.transform;

                    highlightedObjects[0] = parentObject;
                    highlightedObjects[1] = parentObject1;
                    Rect offset = new Rect();
                    offset.max = new Vector2(-50f, -100f);
                    TutorialMain.Instance.SendEventHighlightMultipleObjects(highlightedObjects, Camera.main, null, offset);

                    child.transform.parent = parentObject.transform.parent;
                    child1.transform.parent = parentObject1.transform.parent;
                    child.transform.Translate(spacingHorizontal, 0f, 0f);
                    
                    ((TutorialHint) helperHint).SetUnitsForHint(new[] {units[0, 0], units[1, 2]});
                    helperHint.Enable();
                    for (int i = 0; i < Cols; i++)
                    {
                        for (int k = 0; k < Rows; k++)
                        {
                            // In this step no cell is set back to NONE, so the whole field stays
                            // blocked from matching.
                            fieldModel.SetCellEffect(i, k, CellType.MATCHING_BLOCKER);
                        }
                    }
                }
                else if (tutorialStep == 4)
                {
                    GameObject[] highlightedObjects = new GameObject[2];

                    // матчинг
                    GameObject parentObject = units[0, 0].gameObject;
                    GameObject child = units[Cols - 1, 0].gameObject;
                    child.transform.parent = parentObject.transform;
                    
                    GameObject parentObject1 = units[3, 0].gameObject;
                    GameObject child1 = units[4, 1].gameObject;
                    child1.transform.parent = parentObject1.transform;

                    highlightedObjects[0] = parentObject;
                    highlightedObjects[1] = parentObject1;
                    Rect offset = new Rect();
                    offset.max = new Vector2(-50f, -100f);
                    TutorialMain.Instance.SendEventHighlightMultipleObjects(highlightedObjects, Camera.main, null, offset);

                    child.transform.parent = parentObject.transform.parent;
                    child1.transform.parent = parentObject1.transform.parent;
                    
                    ((TutorialHint) helperHint).SetUnitsForHint(new[] {units[0, 0], units[1, 0], units[3, 1], units[4, 1]});
                    helperHint.Enable();
                    for (int i = 0; i < Cols; i++)
                    {
                        for (int k = 0; k < Rows; k++)
                        {
                            fieldModel.SetCellEffect(i, k, CellType.MATCHING_BLOCKER);
                        }
                    }

                    // Exactly the six cells listed are unblocked: columns 2 to 5 of row 0, plus
                    // columns 3 and 4 of row 1.
                    fieldModel.SetCellEffect(2, 0, CellType.NONE);
                    fieldModel.SetCellEffect(3, 0, CellType.NONE);
                    fieldModel.SetCellEffect(4, 0, CellType.NONE);
                    fieldModel.SetCellEffect(5, 0, CellType.NONE);
                    fieldModel.SetCellEffect(3, 1, CellType.NONE);
                    fieldModel.SetCellEffect(4, 1, CellType.NONE);
                }
            }
        }

        /// <summary>
        /// Binds the model and rebuilds every view from it. The first call measures the field and
        /// subscribes to the model events. Later calls start the units one field-width to the left
        /// and tween them back in, then raise UnitsPreparedForNewRound. The model should stay the
        /// same object across calls, because the subscription is made only once.
        /// </summary>
        public void InitializeField(PlayerField fieldModel)
        {
            this.fieldModel = fieldModel;
            unitsParent.transform.position = transform.position;
            
            CreateUnitsFromModel(fieldModel);

            // The bottom-right unit sits at ((Cols) * spacingHorizontal, -(Rows) *
            // spacingVertical) from the controller, because CreateUnitsFromModel places column i
            // and row k at (i+1) and (k+1) spacings.
            Vector3 unitPos = units[Cols - 1, Rows - 1].transform.position;
            unitPos.z = -200f;

            //основной ректанлг
            if (!wasFirstInitialization)
            {
                // Example: with the controller at the origin and both spacings 100, the last unit
                // is at (800, -300). Adding one spacing gives (900, -400), flipping y gives a size
                // of 900 by 400, and the Vector2 conversion drops z.
                Vector2 size = unitPos + new Vector3(spacingHorizontal, -spacingVertical) -
                               transform.position;
                size.y = -size.y;
                rect = new Rect(transform.position, size);
                OnFirstInitialization();
                wasFirstInitialization = true;
            }
            else
            {
                // Mirrors ClearField, which slides the parent left by rect.width. Here it starts
                // from that offset and tweens back to the controller's x over
                // playerUnitsMoveOutTime.
                unitsParent.transform.position = new Vector3(transform.position.x - rect.width,
                    unitsParent.transform.position.y, unitsParent.transform.position.z);
                unitsParent.transform.DOMoveX(transform.position.x, Settings.GetTimingSettings().playerUnitsMoveOutTime)
                    .OnComplete(() =>
                    {
                        if (UnitsPreparedForNewRound != null)
                        {
                            UnitsPreparedForNewRound();
                        }
                    });
            }
            
            
        }

        /// <summary>
        /// The model rewinds movesCount states first. The coroutine then rebuilds every GameObject
        /// from the rewound model, so the views never follow the model step by step during an undo.
        /// </summary>
        public void UndoMoves(int movesCount, Action UndoComplete)
        {
            fieldModel.ReturnPreviousModelState(movesCount);
            StartCoroutine(ApplyModelFromUndoCoroutine(UndoComplete));
        }

        /// <summary>
        /// Tutorial 8 hooks wrap the rebuild: step 5 is completed before it and step 6 one second
        /// after it. Input stays blocked for the 0.5 second appear animation. UndoComplete is
        /// called at the very end and must not be null.
        /// </summary>
        private IEnumerator ApplyModelFromUndoCoroutine(Action UndoComplete)
        {
            if (TutorialMain.Instance.TutorialNumber == 8 && TutorialMain.Instance.TutorialStep == 5)
            {
                TutorialMain.Instance.CompleteStep();
                yield return new WaitForSeconds(0.5f);
            }
            
            
            BlockAllInput();
            for (int i = 0; i < Cols; i++)
            {
                for (int k = 0; k < Rows; k++)
                {
                    if (units[i, k] != null)
                    {
                        // Dummy cells are destroyed along with units, because CreateUnitsFromModel
                        // refills every cell.
                        Destroy(units[i, k].gameObject);
                    }

                    if (mistCells[i, k] != null)
                    {
                        Destroy(mistCells[i, k]);
                    }
                }
            }

            CreateUnitsFromModel(fieldModel);
            for (int i = 0; i < Cols; i++)
            {
                for (int k = 0; k < Rows; k++)
                {
                    // Every cell is non-null right after CreateUnitsFromModel, so only dummies
                    // return null here, and they are skipped.
                    var unit = units[i, k].GetComponent<PlayerUnit>();
                    if (unit != null)
                    {
                        unit.AppearForUndo();
                    }
                }
            }
            yield return new WaitForSeconds(0.5f);
            AllowAllInput();
            
            if (TutorialMain.Instance.TutorialNumber == 8 && TutorialMain.Instance.TutorialStep == 6)
            {
                yield return new WaitForSeconds(1f);
                TutorialMain.Instance.CompleteStep();
            }

            // An undo after EndMatching reopens play: the flag is cleared and the hint is turned
            // back on.
            if (matchingEnded)
            {
                matchingEnded = false;
                helperHint.Enable();
            }
            UndoComplete();
        }

        /// <summary>
        /// создает GAmeObject-ы юнитов на основе модели поля
        /// </summary>
        /// <param name="fieldModel"></param>
        private void CreateUnitsFromModel(PlayerField fieldModel)
        {
            // Column i is placed at transform.x + (i+1) * spacingHorizontal and row k at
            // transform.y - (k+1) * spacingVertical, with z = -200 + zOffsetOnRow * k. Example:
            // cell (0, 2) lands one spacing right, three spacings down, and at z -200 + 2 *
            // zOffsetOnRow. Each cell gets either a unit parented to unitsParent or a pooled
            // dummy, so no cell stays null.
            Vector3 unitPos = transform.position;
            unitPos.z = -200f; // isometric render

            // instanitation
            for (int i = 0; i < 8; i++)
            {
                unitPos.y = transform.position.y;
                unitPos.x += spacingHorizontal;

                for (int k = 0; k < 3; k++)
                {
                    if (fieldModel.GetUnitData(i, k) != null)
                    {
                        // On a night field a unit on a MATCHING_BLOCKER cell is created asleep.
                        // The same condition decides below that the cell gets no light.
                        bool isSleep = fieldModel.nightField &&
                                       fieldModel.GetCellEffect(i, k) == CellType.MATCHING_BLOCKER;
                        PlayerFieldUnitBase unit =
                            UnitFactory.CreatePlayerUnit(fieldModel.GetUnitData(i, k), isSleep);
                        unitPos.y -= spacingVertical;
                        unit.transform.position = unitPos + new Vector3(0, 0, zOffsetOnRow * k);
                        unit.transform.parent = unitsParent.transform;
                        units[i, k] = unit.transform;
                        unit.ToggleHelp(helpActive);
                    }
                    else
                    {
                        // Dummies hold the cell's position but are not parented to unitsParent, so
                        // they do not slide with the units.
                        units[i, k] = GameObjectsPool.CreateDummyObject().transform;
                        unitPos.y -= spacingVertical;
                        units[i, k].transform.position = unitPos + new Vector3(0, 0, zOffsetOnRow * k);
                    }

                    // From the second initialization on, the previous round's mist and night
                    // lights are removed before the new effects are added. On the first call there
                    // is nothing to remove.
                    if (wasFirstInitialization)
                    {

                        if (mistCells[i, k] != null)
                        {
                            Destroy(mistCells[i, k]);
                        }

                        if (lightCells[i, k] != null)
                        {
                            lightCells[i, k].Hide();
                            lightCells[i, k] = null;
                        }
                    }

                    //add cell effects
                    if (fieldModel.GetCellEffect(i, k) == CellType.MIST)
                    {
                        AddMist(new CellIndex(i, k));
                    }

                    if (fieldModel.nightField && fieldModel.GetCellEffect(i, k) != CellType.MATCHING_BLOCKER)
                    {
                        AddLight(new CellIndex(i, k));
                    }
                }
            }
        }

        /// <summary>
        /// readyForNextRound stays false until ClearField finishes removing the units.
        /// </summary>
        public override void OnAttackLose()
        {
            readyForNextRound = false;
            ClearField();
        }

        /// <summary>
        /// roundWon stops pending SendUnitToBonusScores callbacks from removing units from the
        /// model. Each unit's tweens are killed before SetWin, so a running move does not fight the
        /// win pose.
        /// </summary>
        public override void OnAttackWin()
        {
            roundWon = true;
            for (int i = 0; i < fieldModel.Cols; i++)
            {
                for (int k = 0; k < fieldModel.Rows; k++)
                {
                    DOTween.Kill(units[i, k]);
                    if (units[i, k] != null && units[i, k].gameObject.activeSelf)
                    {
                        PlayerUnit unit = units[i, k].GetComponent<PlayerUnit>();

                        if (unit)
                        {
                            unit.SetWin();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The base behaviour runs first, then the model and, on night fields, the units are
        /// switched into their pre-attack state.
        /// </summary>
        public override void OnAttackStarted()
        {
            base.OnAttackStarted();
            PrepareToAttack();
        }

        /// <summary>
        /// Startup tutorials 2 and 4 get a TutorialHint, which starts disabled until
        /// TriggerTutorial enables it. Everything else gets a HighlightFieldHint. TriggerTutorial's
        /// casts depend on this choice.
        /// </summary>
        public override void SetupInputController(InputController inputController)
        {
            base.SetupInputController(inputController);
            if (TutorialMain.Instance.StartupTutorialAvailable &&
                (TutorialMain.Instance.TutorialNumber == 2 || TutorialMain.Instance.TutorialNumber == 4))
            {
                helperHint = new TutorialHint();
                helperHint.Setup(this, inputController);
                helperHint.Disable();
            }
            else
            {
                helperHint = new HighlightFieldHint();
                helperHint.Setup(this, inputController);
            }
        }

        /// <summary>
        /// Starts a new matching phase. The move counter restarts, the model is refilled and the
        /// views rebuilt (sliding in from the left), and undo history is cleared so an undo cannot
        /// reach back across phases. Input and the hint are then reopened.
        /// </summary>
        public void RestartMatching()
        {
            moveNum = 0;
            CreateNewUnits();
            fieldModel.ClearUndo();
            AllowAllInput();
            helperHint.Enable();
        }

        /// <summary>
        /// Sums ScoresForSurvivedUnit over cells holding a PlayerUnit whose data can attack. As a
        /// side effect it clears the removed-as-bonus flag on every such unit's data. Dummy cells
        /// and other unit types add nothing. Example: two attack-ready units worth 10 and 20 give
        /// 30.
        /// </summary>
        public int GetScoresForLiveUnits()
        {
            int result = 0;
            for (int i = 0; i < 8; i++)
            {
                for (int k = 0; k < 3; k++)
                {
                    var unit = GetUnit(i, k) as PlayerUnit;
                    if (unit != null)
                    {
                        PlayerUnitData unitData = fieldModel.GetUnitData(i, k);
                        if (unitData != null)
                        {
                            unitData.SetRemovedAsBonus(false);
                            if (unitData.CanAttack())
                            {
                                result += fieldModel.GetUnitData(i, k).ScoresForSurvivedUnit;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Called once unit removal has finished. Drags stop, the hint is hidden, and AllowAllInput
        /// keeps it hidden until CreateNewUnits or an undo clears matchingEnded.
        /// </summary>
        public void EndMatching()
        {
            matchingEnded = true;
            helperHint.Disable();
        }

        /// <summary>
        /// Returns null both for a null cell and for a dummy cell, since a dummy carries no
        /// PlayerFieldUnitBase.
        /// </summary>
        public PlayerFieldUnitBase GetUnit(int col, int row)
        {
            if (units[col, row] == null)
            {
                return null;
            }
            return units[col, row].GetComponent<PlayerFieldUnitBase>();
        }

        public bool CanUnitAttack(int col, int row)
        {
            return fieldModel.CanUnitAttack(col, row);
        }

        /// <summary>
        /// переключает состояние подсветки юнитов (стрелки, куда можно тянуть поле)
        /// </summary>
        public void ToggleUnitsHelp()
        {
            // Only existing units are toggled here. Units created later read helpActive in
            // CreateUnitsFromModel and OnNewUnitsAdded.
            helpActive = !helpActive;
            for (int i = 0; i < 8; i++)
            {
                for (int k = 0; k < 3; k++)
                {
                    if (units[i, k] != null)
                    {
                        PlayerFieldUnitBase unit = units[i, k].GetComponent<PlayerFieldUnitBase>();
                        if (unit != null)
                        {
                            unit.ToggleHelp(helpActive);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// устанавливает бустер, полученный от кнопки интерфейса
        /// </summary>
        /// <param name="booster"></param>
        public void SetBooster(PlayerFieldBooster booster)
        {
            // Toggle logic for a booster button. With no active booster, ApplyBooster is
            // subscribed. Any type except cleanse becomes current and switches input to unit
            // selection, while cleanse runs at once if the field has effects and otherwise resets.
            // With a booster active, it is cancelled first. Pressing the same type again just
            // returns to dragging, and a different type is handled like a fresh press, except that
            // cleanse also clears currentBooster. In every case the hint is hidden.
            if (currentBooster == null)
            {
                booster.AddBoosterApplyListener(ApplyBooster);
                if (booster.Type != BoosterType.CLEANSE)
                {
                    currentBooster = booster;
                    dragMode = DragMode.SELECT_UNIT;
                }
                else
                {
                    //если бустер снятия проклятия, то выполняем его сразу, не ожидая выбора юнита
                    if (fieldModel.FieldHasEffects())
                    {
                        ((CleanseBooster) booster).ApplyCleanse();
                    }
                    else
                    {
                        booster.ResetSelection();
                    }
                }
            }
            else
            {
                currentBooster.Cancel();
                if (currentBooster.Type != booster.Type)
                {
                    booster.AddBoosterApplyListener(ApplyBooster);
                    if (booster.Type != BoosterType.CLEANSE)
                    {
                        currentBooster = booster;
                        dragMode = DragMode.SELECT_UNIT;
                    }
                    else
                    {
                        currentBooster = null;
                        dragMode = DragMode.DRAG_UNITS;
                        if (fieldModel.FieldHasEffects())
                        {
                            ((CleanseBooster) booster).ApplyCleanse();
                        }
                        else
                        {
                            booster.ResetSelection();
                        }
                    }
                }
                else
                {
                    currentBooster = null;
                    dragMode = DragMode.DRAG_UNITS;
                }
            }

            helperHint.Disable();
        }

        /// <summary>
        /// Does nothing when no booster is active. Otherwise it restores dragging and the hint.
        /// </summary>
        public void CancelBooster()
        {
            if (currentBooster != null)
            {
                currentBooster.Cancel();
                currentBooster = null;
                dragMode = DragMode.DRAG_UNITS;
                helperHint.Enable();
            }
        }

        /// <summary>
        /// Marks the unit's data as removed-as-bonus and runs the unit to xDestination with linear
        /// easing. On arrival the array cell is set to null and the unit plays its win pose. After
        /// DELAY_BEFORE_SURVIVED_UNIT_REMOVE the bonus effect plays, and after another
        /// UpgradeFxDuration / 3 the unit is destroyed and, unless the round is already won,
        /// removed from the model. The flag is set even when the cell holds no PlayerUnit and no
        /// animation runs.
        /// </summary>
        public void SendUnitToBonusScores(int col, int row, float xDestination)
        {
            PlayerUnitData unitData = fieldModel.GetUnitData(col, row);
            unitData.SetRemovedAsBonus(true);
            PlayerUnit unit = units[col, row].GetComponent<PlayerUnit>();
            if (unit != null)
            {
                unit.RunTo(xDestination, Settings.GetTimingSettings().attackMoveSpeed, true)
                    .OnComplete(() =>
                    {
                        units[col, row] = null;
                        unit.SetWin();
                        Helpers.Invoke(() =>
                        {
                            unit.ShowSurvivedUnitBonusFx();
                            Helpers.Invoke(() =>
                            {
                                // Unity's overloaded null check is false for a destroyed object,
                                // so if the unit has already been destroyed the Destroy call and
                                // the model removal are skipped.
                                if (unit != null)
                                {
                                    Destroy(unit.gameObject);
                                    if (!roundWon)
                                    {
                                        fieldModel.RemoveUnitAsBonus(unitData);
                                    }
                                }
                            }, PlayerUnit.UpgradeFxDuration / 3f);
                        }, DELAY_BEFORE_SURVIVED_UNIT_REMOVE);
                    }).SetEase(Ease.Linear);
            }
        }

        /// <summary>
        /// применяет стартовый бустер
        /// </summary>
        public void ApplyAttackAuraStartupBooster()
        {
            // Delegates to the model, which holds the unit data for the startup booster.
            fieldModel.ApplyAttackAuraStartupBooster();
        }

        /// <summary>
        /// A cell can be matched only when it is not a skip cell and not marked MATCHING_BLOCKER.
        /// </summary>
        public bool UnitCanBeMatched(int col, int row)
        {
            bool movement = !fieldModel.SkipCell(col, row) &&
                   !(fieldModel.GetCellEffect(col, row) == CellType.MATCHING_BLOCKER);
            return movement;
        }

        /// <summary>
        /// In DRAG_UNITS mode, before matchingEnded, the first frame picks the row or column under
        /// the pointer and the tutorial may veto the move. Each later frame adds the pointer's
        /// world movement to dragDelta and moves the units live. In SELECT_UNIT mode the drag only
        /// moves the booster's selection border over units that can be picked.
        /// </summary>
        protected override void OnFieldDrag(Vector2 previousMousePosition, Vector2 newMousePosition)
        {
            if (previousMousePosition != newMousePosition)   
            {
                if (dragMode == DragMode.DRAG_UNITS)
                {
                    if (!matchingEnded)
                    {
                        if (dragType == DragType.HORIZONTAL)
                        {
                            if (!dragStarted)
                            {
                                // The row is chosen once per drag, so moving the pointer into
                                // another row mid-drag does not switch rows. Clamping to 0..2 maps
                                // a start just outside the grid to the nearest edge row.
                                dragRow = GetRowByPosition(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                                dragRow = Mathf.Clamp(dragRow, 0, 2);
                            }

                            if (!TutorialMain.Instance.MoveAvailable(DragType.HORIZONTAL, dragCol, dragRow))
                            {
                                return;
                            }

                            // Measured in world units between the previous pointer position and
                            // the current one, so only the horizontal component moves the row.
                            float dx =
                                Camera.main.ScreenToWorldPoint(Input.mousePosition).x -
                                Camera.main.ScreenToWorldPoint(previousMousePosition).x;
                            if (dx != 0f)
                            {
                                dragRow = Mathf.Clamp(dragRow, 0, 2);
                                dragDelta += dx;
                                DragUnitsHorizontally(dragRow, dx);
                            }
                        }
                        else if (dragType == DragType.VERTICAL)
                        {
                            if (!dragStarted)
                            {
                                dragCol = GetColByPosition(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                            }

                            if (!TutorialMain.Instance.MoveAvailable(DragType.VERTICAL, dragCol, dragRow))
                            {
                                return;
                            }

                            float dy =
                                Camera.main.ScreenToWorldPoint(Input.mousePosition).y -
                                Camera.main.ScreenToWorldPoint(previousMousePosition).y;
                            if (dy != 0f)
                            {
                                // The column is clamped to 0..7 only once a non-zero movement
                                // arrives.
                                dragCol = Mathf.Clamp(dragCol, 0, 7);
                                dragDelta += dy;
                                DragUnitsVertically(dragCol, dy);
                            }
                        }

                        // Set even when this frame moved nothing, so the row or column picked on
                        // the first frame stays fixed for the drag.
                        dragStarted = true;
                    }
                }
                else if (dragMode == DragMode.SELECT_UNIT)
                {
                    if (!movementPlaying)                            // unit selection
                    {
                        Vector3 worldPos = Camera.main.ScreenToWorldPoint(newMousePosition);
                        int col = GetColByPosition(worldPos);
                        int row = GetRowByPosition(worldPos);
                        // A cell can be selected only inside the 8 by 3 grid, with unit data and
                        // without petrification. The same test is used on release in MouseUp.
                        if (col >= 0 && row >= 0 && col < 8 && row < 3 && fieldModel.GetUnitData(col, row) != null && !fieldModel.UnitHasPetrification(col, row))
                        {
                            PlayerUnit playerUnit = units[col, row].GetComponent<PlayerUnit>();
                            if (playerUnit != null)
                            {
                                Vector3 selectedUnitPosition = units[col, row].position;
                                // The border is placed one unit lower in z than the unit it
                                // surrounds.
                                selectedUnitPosition.z--;
                                currentBooster.ShowSelectionBorder(selectedUnitPosition);
                            }
                        }
                        else
                        {
                            currentBooster.HideSelectionBorder();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On release of a drag, the units are snapped to whole cells, the move is kept or dropped,
        /// and the array and model are updated. A booster selection is resolved instead when in
        /// SELECT_UNIT mode. dragDelta and dragStarted are reset after either drag axis, even when
        /// nothing moved.
        /// </summary>
        protected override void MouseUp()
        {
            base.MouseUp();
            
            if (dragMode == DragMode.DRAG_UNITS)
            {
                if (!matchingEnded)
                {
                    if (dragType == DragType.HORIZONTAL)
                    {
                        // The scan has no break, so it ends on the highest-index movable cell of
                        // the row. firstPlayableUnitIndex counts the row's dummy cells, which
                        // carry no PlayerFieldUnitBase.
                        int firstPlayableColumnIndex = 0;
                        Transform firstPlayableUnitTransform = null;
                        int firstPlayableUnitIndex = 0;
                        for (int i = 0; i < Cols; i++)
                        {
                            if (units[i, dragRow].GetComponent<PlayerFieldUnitBase>() == null) firstPlayableUnitIndex ++;
                            
                            if (!fieldModel.SkipCell(i, dragRow) && !fieldModel.UnitIsMoveBlocker(i, dragRow)) // заствка на место, где пропуск
                            {
                                firstPlayableColumnIndex = i;
                                firstPlayableUnitTransform = units[i, dragRow];
                            }
                        }

                        // Example: dragDelta 230 with spacing 100 snaps to 2 columns, and -149
                        // snaps to -1.
                        int dragColumnsCount = Mathf.RoundToInt(dragDelta / spacingHorizontal);
                        UpdateHorizontalUnitsPositions(dragRow, dragColumnsCount);

                        int firstPlayablePositionCol = 0;

                        if (firstPlayableUnitTransform != null)
                        {
                            firstPlayablePositionCol = GetColByPosition(firstPlayableUnitTransform.position);

                            // если первый юнит уже находится на месте (не перетащил его), то сбрасываем перемещение в 0
                            if (firstPlayablePositionCol == firstPlayableColumnIndex)
                            {
                                // If the tracked unit ends up on its starting column, as after a
                                // full wraparound, the drag is treated as no move.
                                dragColumnsCount = 0;
                            }
                        }

                        countMove = false;

                        // движение было
                        if (dragColumnsCount != 0)
                        {
                            if (TutorialMain.Instance.TutorialNumber != 2 &&
                                TutorialMain.Instance.TutorialNumber != 4 &&
                                Mathf.Abs(firstPlayablePositionCol - firstPlayableColumnIndex) >
                                firstPlayableUnitIndex)
                            {
                                // The move is counted only when the tracked unit moved more
                                // columns than the row has empty cells. Example: a row with 2
                                // dummies and a tracked unit moved from column 7 to column 4 gives
                                // 3 > 2, so it counts. A shift of 2 is still committed to the
                                // model but is not counted.
                                countMove = true;
                            }
                            
                            UpdateUnitsArrayHorizontally(dragRow, dragColumnsCount);

                            movementPlaying = true;
                            
                            // The score snapshot is written before the model sees the move.
                            ScoresManager.WriteScoresBeforeMove();
                            
                            fieldModel.CommitHorizontalMove(dragRow);
                        }
                        else
                        {
                        }
                    }
                    else if (dragType == DragType.VERTICAL)
                    {
                        // Unlike the horizontal case this scan stops at the first movable cell
                        // from the top.
                        int firstPlayableRowIndex = 0; // row index with 1st transform
                        Transform firstPlayableUnitTransform = null;
                        for (int i = 0; i < Rows; i++)
                        {
                            if (!fieldModel.SkipCell(dragCol, i) &&
                                !fieldModel.UnitIsMoveBlocker(dragCol, i)) // заствка на место, где пропуск
                            {
                                firstPlayableRowIndex = i;
                                firstPlayableUnitTransform = units[dragCol, i];
                                break;
                            }
                        }

                        // The sign is flipped because row numbers grow downward while y falls.
                        // Example: a downward drag of 210 with spacing 100 gives dragDelta -210,
                        // round(-2.1) = -2, and so dragRowsCount 2.
                        int dragRowsCount = -Mathf.RoundToInt(dragDelta / spacingVertical);
                        UpdateVerticalUnitsPositions(dragCol, dragRowsCount);

                        if (firstPlayableUnitTransform != null)
                        {
                            int currUnitRow = GetRowByPosition(firstPlayableUnitTransform.position);

                            // если первый юнит уже находится на месте (не перетащил его), то сбрасываем перемещение в 0
                            if (currUnitRow == firstPlayableRowIndex)
                            {
                                dragRowsCount = 0;
                            }
                        }

                        countMove = false;

                        // движение было
                        if (dragRowsCount != 0)
                        {
                            if (TutorialMain.Instance.TutorialNumber != 2 && TutorialMain.Instance.TutorialNumber != 4)
                            {
                                countMove = true;
                            }
                            
                            UpdateUnitsArrayVertically(dragCol, dragRowsCount);

                            movementPlaying = true;

                            ScoresManager.WriteScoresBeforeMove();
                            
                            fieldModel.CommitVerticalMove(dragCol);
                        }
                        else
                        {
                            countMove = false;
                        }
                    }

                    dragDelta = 0f;
                    dragStarted = false;
                }
            }
            else if (dragMode == DragMode.SELECT_UNIT)
            {
                // A valid pick switches to DRAG_UNITS for now. If the booster accepts the unit its
                // color is recorded, otherwise the selection is reset. If the booster still needs
                // more picks it returns to SELECT_UNIT. Tapping outside a valid cell fails the
                // selection, drops the booster and goes back to dragging.
                if (!movementPlaying)
                {
                    Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    int col = GetColByPosition(worldPos);
                    int row = GetRowByPosition(worldPos);
                    if (col >= 0 && row >= 0 && col < 8 && row < 3 && fieldModel.GetUnitData(col, row) != null &&
                        !fieldModel.UnitHasPetrification(col, row))
                    {
                        dragMode = DragMode.DRAG_UNITS;
                        PlayerUnit playerUnit = units[col, row].GetComponent<PlayerUnit>();
                        if (playerUnit != null && currentBooster != null)
                        {
                            // Read before PickColor, so it tells whether this tap was the
                            // booster's first pick (NONE) or a later one.
                            PlayerUnitData.Color firstPickedColor = currentBooster.FirstPickedColor;
                            bool pickedUnitWithAuraUpgrade = TryPickUnitForBooster(playerUnit);
                            if (pickedUnitWithAuraUpgrade)
                            {
                                currentBooster.PickColor(playerUnit.Color(), col, row);
                            }
                            else
                            {
                                currentBooster.ResetSelection();
                            }

                            if (currentBooster != null && !currentBooster.Ready())
                            {
                                dragMode = DragMode.SELECT_UNIT;
                                // On the first coloring pick, every non-petrified unit of the
                                // picked color is highlighted together.
                                if (currentBooster is ColoringBooster)
                                {
                                    List<Transform> selectedUnitsToHighlight = new List<Transform>();
                                    for (int i = 0; i < Cols; i++)
                                    {
                                        for (int k = 0; k < Rows; k++)
                                        {
                                            PlayerUnit playerUnit1 = units[i, k].GetComponent<PlayerUnit>();
                                            if (playerUnit1 != null &&
                                                playerUnit1.Color() == currentBooster.FirstPickedColor &&
                                                !fieldModel.UnitHasPetrification(i, k))
                                            {
                                                selectedUnitsToHighlight.Add(units[i, k]);
                                            }
                                        }
                                    }

                                    ColoringBooster coloringBooster = (ColoringBooster) currentBooster;
                                    if (firstPickedColor == PlayerUnitData.Color.NONE)
                                    {
                                        coloringBooster.SelectMultipleUnits(selectedUnitsToHighlight);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        currentBooster.SelectionFailed();
                        dragMode = DragMode.DRAG_UNITS;
                        currentBooster = null;
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a tapped unit may be used for the current booster. COLORING always
        /// accepts. UNION needs at least two units of the tapped color on non-skip cells, and the
        /// tapped unit counts itself if its cell is not skipped. TRAINING needs one such unit below
        /// the maximum level. Every other type is refused. Example for UNION: the tapped red unit
        /// plus one more red returns true on the second hit, while a lone red returns false.
        /// </summary>
        private bool TryPickUnitForBooster(PlayerUnit playerUnit)
        {
            BoosterType boosterType = currentBooster.Type;
            int satisfiedColumnNum = 0;
            if (boosterType == BoosterType.COLORING)
            {
                return true;
            }

            for (int i = 0; i < Cols; i++)
            {
                for (int k = 0; k < Rows; k++)
                {
                    PlayerUnitData unitData = fieldModel.GetUnitData(i, k);
                    if (unitData != null)
                    {
                        if (boosterType == BoosterType.UNION)
                        {
                            if (unitData.color == playerUnit.Color() && !fieldModel.SkipCell(i, k))
                            {
                                satisfiedColumnNum ++;
                                if (satisfiedColumnNum > 1)
                                {
                                    return true;
                                }
                            }
                        }
                        else if (boosterType == BoosterType.TRAINING)
                        {
                            if (unitData.color == playerUnit.Color() && !fieldModel.SkipCell(i, k) && unitData.Level < Settings.GetPlayerSettings().maxLevel)
                            {
                                return true;
                            };
                        }
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Opens the unit description dialog for a tapped cell. Nothing opens while a booster is
        /// active, or during startup tutorials before tutorial 9 step 5. The dialog lists the mist
        /// and night-light effects on the cell. A unit on a blocker cell shows its blocker
        /// description unless it is petrified. The cell must not be null, and unit cells must have
        /// model data.
        /// </summary>
        protected override void CellClicked(int col, int row)
        {
            base.CellClicked(col, row);
            
            if (currentBooster != null) // если включен бустер - то не показываем описание юнита
            {
                return;
            }
            
            if (TutorialMain.Instance.StartupTutorialAvailable && (TutorialMain.Instance.TutorialNumber < 9 || TutorialMain.Instance.TutorialNumber == 9 && TutorialMain.Instance.TutorialStep < 5))
            {
                return;
            }
            
            PlayerFieldUnitBase unit = units[col, row].GetComponent<PlayerFieldUnitBase>();
            if (unit != null)
            {
                bool hasMist = fieldModel.GetCellEffect(col, row) == CellType.MIST;
                bool isMatchingBlocker = fieldModel.GetCellEffect(col, row) == CellType.MATCHING_BLOCKER;
                bool hasPetrification = fieldModel.GetUnitData(col, row).HasEffect(PlayerUnitEffect.PETRIFICATION_LEVEL1) ||
                                        fieldModel.GetUnitData(col, row).HasEffect(PlayerUnitEffect.PETRIFICATION_LEVEL2);
                // Same rule as CreateUnitsFromModel: on a night field a light shines on every cell
                // that is not a matching blocker.
                bool hasLight = fieldModel.nightField && !isMatchingBlocker;
                List<DescriptionParams> cellEffects = new List<DescriptionParams>();
                EffectsDescriptions effectsDescriptions = Settings.GetEffectsDescriptions();
                if (hasMist)
                {
                    cellEffects.Add(effectsDescriptions.mistDescription);
                }
                if (hasLight)
                {
                    cellEffects.Add(effectsDescriptions.lightDescription);
                }
                
                DescriptionDialog dialog = DialogsController.CreateDescriptionDialog();
                DescriptionDialogData data;
                if (isMatchingBlocker)
                {
                    // The blocker branch calls PlayerUnit members, so it expects a PlayerUnit and
                    // not another PlayerFieldUnitBase type on that cell.
                    PlayerUnit playerUnit = unit as PlayerUnit;
                    if (!hasPetrification)
                    {
                        data = new DescriptionDialogData(playerUnit.GetMatchingBlockerDescriptionParams(),cellEffects.ToArray()); 
                    }
                    else
                    {
                        data = new DescriptionDialogData(playerUnit.GetDescriptionParams(), cellEffects.ToArray());
                    }
                }
                else
                {
                    data = new DescriptionDialogData(unit.GetDescriptionParams(), cellEffects.ToArray());
                }
                dialog.InitializeWithData(data);
                dialog.Show();
            }
        }

        /// <summary>
        /// Hiding the hint here means every path that blocks input also hides the hint.
        /// </summary>
        public override void BlockAllInput()
        {
            base.BlockAllInput();
            helperHint.Disable();
        }

        /// <summary>
        /// Closes every move or animation chain. It notifies FieldChanged listeners, forgets any
        /// offset tween, and re-enables the hint unless matching has ended.
        /// </summary>
        public override void AllowAllInput()
        {
            if (FieldChanged != null) FieldChanged();
            
            offsetTweener = null;
            base.AllowAllInput();
            if (!matchingEnded)
            {
                helperHint.Enable();
            }
        }

        /// <summary>
        /// проигрывает анимацию подготовки к бою
        /// </summary>
        private void PrepareToAttack()
        {
            // Night-field units are switched to their night look only after the model has been
            // prepared.
            fieldModel.PrepareToAttack();
            if (fieldModel.nightField)
            {
                for (int i = 0; i < 8; i++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        PlayerUnit unit = units[i, k].GetComponent<PlayerUnit>();
                        if (unit != null)
                        {
                            unit.SetNight(true);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// уделяет юнитов с поля
        /// </summary>
        private void ClearField()
        {
            // Clears the board when an attack is lost. If any unit is still alive, or a move
            // blocker remains, the whole units parent slides left by rect.width, then every unit
            // is destroyed, the array is set to null and the field is marked ready. Dead units are
            // unparented first so they stay put instead of sliding. Without any live unit the
            // parent jumps left at once.
            bool playSound = false;
            for (int i = 0; i < 8; i++)
            {
                for (int k = 0; k < 3; k++)
                {
                    if (units[i, k] != null)
                    {
                        PlayerFieldUnitBase unit = units[i, k].GetComponent<PlayerFieldUnitBase>();
                        if (unit != null)
                        {
                            if (unit.IsAlive() || unit is MoveBlockerPlayerUnit)
                            {
                                playSound = true;
                            }
                            else
                            {
                                units[i, k].parent = null;
                            }
                        }
                    }
                    if (mistCells[i, k] != null)
                    {
                        // Mist is parented to unitsParent so it slides off together with the
                        // units.
                        mistCells[i, k].transform.parent = unitsParent;
                    }
                }
            }
            if (playSound)
            {
                // unit destroy effect
                unitsParent.transform.DOMoveX(transform.position.x - rect.width,
                    Settings.GetTimingSettings().playerUnitsMoveOutTime).OnComplete(() =>
                {
                    for (int i = 0; i < 8; i++)
                    {
                        for (int k = 0; k < 3; k++)
                        {
                            Transform unit = units[i, k];
                            if ((unit != null) && unit.GetComponent<PlayerFieldUnitBase>() != null)
                            {
                                unit.GetComponent<PlayerFieldUnitBase>().Destroy();
                            }
                            units[i, k] = null;
                        }
                    }

                    readyForNextRound = true;
                });
            }
            else
            {
                unitsParent.transform.Translate(-rect.width, 0f, 0f);
                readyForNextRound = true;
            }
        }

        /// <summary>
        /// Listener for a booster that has gathered its picks. TRAINING and CLEANSE block input,
        /// change the model and check matches after a delay. COLORING hands off to a coroutine.
        /// UNION keeps the booster active unless the model applies it. When CheckMatches returns
        /// true input stays blocked here; in this class OnMoveEnd is what reopens it after a move
        /// chain.
        /// </summary>
        private void ApplyBooster(PlayerFieldBooster booster)
        {
            if (TutorialMain.Instance.BoosterTutorialActive)
            {
                TutorialMain.Instance.CompleteStep();
            }
            if (booster.Type == BoosterType.TRAINING)
            {
                BlockAllInput();
                movementPlaying = true;
                fieldModel.ApplyTrainingBooster(booster.FirstPickedColor);
                Helpers.Invoke(() =>
                {
                    // matchingMoveTime lets the training change play before matching is checked.
                    if (!fieldModel.CheckMatches())
                    {
                        AllowAllInput();
                        AlignUnits();
                        movementPlaying = false;
                    }
                }, Settings.GetTimingSettings().matchingMoveTime);
                currentBooster = null;
            }
            else if (booster.Type == BoosterType.COLORING)
            {
                countMove = false;
                StartCoroutine(ColoringBoosterCoroutine(booster.FirstPickedColor, booster.SecondPickedColor));
            }
            else if (booster.Type == BoosterType.UNION)
            {
                movementPlaying = true;
                UnionBooster unionBooster = (UnionBooster) booster;
                // If the model refuses the union, currentBooster stays set so the player can pick
                // again.
                bool applyed = fieldModel.TryApplyUnionBooster(unionBooster.Col, unionBooster.Row);
                if (applyed)
                {
                    currentBooster = null;
                }
            }
            else if (booster.Type == BoosterType.CLEANSE)
            {
                BlockAllInput();
                movementPlaying = true;
                fieldModel.ApplyCleanseBooster();
                Helpers.Invoke(() =>
                {
                    // Set so that OnMoveEnd calls the model's OnMoveEnded even though a cleanse is
                    // not counted as a move.
                    matchingWasOnLastMove = true;
                    countMove = false;
                    if (!fieldModel.CheckMatches())
                    {
                        AllowAllInput();
                        AlignUnits();
                        movementPlaying = false;
                    }
                }, PlayerUnit.UpgradeFxDuration);  
            }

            helperHint.Enable();
        }

        /// <summary>
        /// pauseOnColoringBooster, 0.5 seconds by default, separates the recolor from the matching
        /// check so the new colors are visible first. currentBooster is still set while
        /// CheckMatches runs, and OnUnitsMatched counts a move only when currentBooster is null.
        /// </summary>
        private IEnumerator ColoringBoosterCoroutine(PlayerUnitData.Color targetColor, PlayerUnitData.Color newColor)
        {
            BlockAllInput();
            fieldModel.ApplyColoringBooster(targetColor, newColor);
            yield return new WaitForSeconds(pauseOnColoringBooster);
            movementPlaying = true;
            if (!fieldModel.CheckMatches())
            {
                AllowAllInput();
                AlignUnits();
                movementPlaying = false;
            }
            currentBooster = null;
        }

        /// <summary>
        /// подписывается на события модели при первой инициализации поля
        /// </summary>
        private void OnFirstInitialization()
        {
            // Subscribed only once, under the wasFirstInitialization guard, so repeated
            // InitializeField calls do not add duplicate handlers.
            fieldModel.UnitsMatched += OnUnitsMatched;
            fieldModel.offsetDone += OffsetUnits;
            fieldModel.newUnitsAdded += OnNewUnitsAdded;
            fieldModel.MistAddedOnCell += OnMistAddedOnCell;
            fieldModel.MistRemovedFromCell += RemoveMist;
        }

        private void RemoveMist(CellIndex cell)
        {
            // Undoes AddMist: the count, the pooled object and the unit's fear state.
            mistCellsCount--;
            GameObjectsPool.ReturnObject(mistCells[cell.col, cell.row]);
            mistCells[cell.col, cell.row] = null;
            PlayerUnit unit = units[cell.col, cell.row].GetComponent<PlayerUnit>();
            if (unit != null)
            {
                unit.SetFear(false);
            }
        }

        private void OnMistAddedOnCell(CellIndex cell)
        {
            // Listeners hear about the change before the mist view is added.
            if (FieldChanged != null) FieldChanged();
            AddMist(cell);
        }

        /// <summary>
        /// The mist is parented to the unit so its local position can be set. The unit then
        /// attaches it, the resulting offset is kept as mistPosition the first time, and the mist
        /// is detached again. UpdateVerticalUnitsPositions and DragUnitsVertically call AttachMist
        /// again after a column move.
        /// </summary>
        private void AddMist(CellIndex cell)
        {
            mistCellsCount++;
            GameObject mist = GameObjectsPool.GetMistObject();
            mist.transform.parent = units[cell.col, cell.row].transform;
            mist.transform.localPosition = mistPosition == null ? Vector3.zero : mistPosition.Value;

            mistCells[cell.col, cell.row] = mist;

            PlayerUnit unit = units[cell.col, cell.row].GetComponent<PlayerUnit>();
            if (unit != null)
            {
                unit.SetFear(true);
                unit.AttachMist(mist.transform);

                if (mistPosition == null)
                {
                    mistPosition = mist.transform.localPosition;
                }
            }

            mist.transform.parent = null;
        }

        /// <summary>
        /// The light takes the cell's x and y but uses z = zOffsetOnRow * (Rows - 1), the same
        /// depth for every row. It is parented to the controller, not to unitsParent, so lights do
        /// not slide with the units.
        /// </summary>
        private void AddLight(CellIndex cell)
        {
            NightLight light = GameObjectsPool.GetNightLightObject();
            light.Show();
            Vector3 lightPosition = units[cell.col, cell.row].transform.position;
            lightPosition.z = zOffsetOnRow * (Rows - 1);
            light.transform.position = lightPosition;

            lightCells[cell.col, cell.row] = light;
            light.transform.parent = transform;
        }

        /// <summary>
        /// After the snap, each of the column's three old transforms is written into the row its
        /// new position falls in. The (oldRow, newRow) pairs are passed to the model. Example: a
        /// shift down by one moves rows 0, 1, 2 to 1, 2, 0 and sends (0,1), (1,2), (2,0).
        /// </summary>
        private void UpdateUnitsArrayVertically(int colNumber, int moveRows)
        {
            List<KeyValuePair<int, int>> finalPositions = new List<KeyValuePair<int, int>>();

            Transform[] unitTransforms = new Transform[3];

            // cache old transforms
            for (int i = 0; i < 3; i++)
            {
                unitTransforms[i] = units[colNumber, i];
            }

            // shift 
            for (int i = 0; i < 3; i++)
            {
                Transform tr = unitTransforms[i];
                int row = GetRowByPosition(tr.transform.position);
                units[colNumber, row] = tr;
                PlayerUnit unit = units[colNumber, row].GetComponent<PlayerUnit>();

                if (unit != null)
                {
                    unit.SetFear(fieldModel.GetCellEffect(colNumber, row) == CellType.MIST);
                }

                finalPositions.Add(new KeyValuePair<int, int>(i, row));
            }

            fieldModel.UpdatePositionsVertically(finalPositions, colNumber);
        }

        /// <summary>
        /// Same as the vertical version for one row of 8. Example: a shift right by one sends
        /// (0,1), (1,2) and so on up to (7,0), when no cells are skipped.
        /// </summary>
        private void UpdateUnitsArrayHorizontally(int rowNumber, int moveCols)
        {
            List<KeyValuePair<int, int>> finalPositions = new List<KeyValuePair<int, int>>();

            Transform[] unitTransforms = new Transform[8];

            // cache old transforms
            for (int i = 0; i < 8; i++)
            {
                unitTransforms[i] = units[i, rowNumber];
            }

            // shift 
            for (int i = 0; i < 8; i++)
            {
                Transform tr = unitTransforms[i];
                int col = GetColByPosition(tr.transform.position);
                units[col, rowNumber] = tr;

                PlayerUnit unit = units[col, rowNumber].GetComponent<PlayerUnit>();

                if (unit != null)
                {
                    unit.SetFear(fieldModel.GetCellEffect(col, rowNumber) == CellType.MIST);
                }

                finalPositions.Add(new KeyValuePair<int, int>(i, col));
            }

            fieldModel.UpdatePositionsHorizontally(finalPositions, rowNumber);
        }

        /// <summary>
        /// Moves the row's movable units so that the total drag becomes a whole number of columns.
        /// Skip and blocker cells never moved, so they are not touched. Example: dragDelta 230,
        /// moveCols 2 and spacing 100 give dx = 200 - 230 = -30. With moveCols 0 the whole drag is
        /// undone.
        /// </summary>
        private void UpdateHorizontalUnitsPositions(int row, int moveCols)
        {
            float dx;

            if (moveCols == 0)
            {
                dx = -dragDelta;
            }
            else
            {
                dx = moveCols * spacingHorizontal - dragDelta;
            }

            for (int i = 0; i < 8; i++)
            {
                if (!fieldModel.SkipCell(i, row) && !fieldModel.UnitIsMoveBlocker(i, row))
                {
                    units[i, row].transform.Translate(dx, 0f, 0f);
                }
            }
        }

        /// <summary>
        /// Example: dragDelta -210 with moveRows 2 and spacing 100 gives dy = 210 - 200 = 10,
        /// leaving a net move of -200, exactly two rows down.
        /// </summary>
        private void UpdateVerticalUnitsPositions(int col, int moveRows)
        {
            float dy;

            if (moveRows == 0)
            {
                dy = -dragDelta;
            }
            else
            {
                dy = -dragDelta - moveRows * spacingVertical;
            }

            for (int i = 0; i < 3; i++)
            {
                Transform unit = units[col, i];
                if (!fieldModel.SkipCell(col, i))
                {
                    unit.transform.Translate(0f, dy, 0f);
                }

                int unitRow = GetRowByPosition(unit.transform.position);
                // During the drag every unit in the column shares the deepest row's z. Here each
                // unit gets back the z of the row it landed on, -200 + zOffsetOnRow * row.
                float zOffset = -200f + zOffsetOnRow * unitRow;
                Vector3 tmpPos = unit.position;
                tmpPos.z = zOffset;
                unit.position = tmpPos;

                PlayerUnit playerUnit = unit.GetComponent<PlayerUnit>();
                if (playerUnit != null && mistCells[col, unitRow] != null)
                {
                    playerUnit.AttachMist(mistCells[col, unitRow].transform);
                }
            }
        }

        /// <summary>
        /// Moves each movable unit of the row by delta. When it crosses column borders it walks
        /// across them one at a time. It jumps over skip and move-blocker cells by adding one
        /// spacing each, and wraps off either end by ±8 spacings. The unit's sleep and fear states
        /// are then updated for the column it reached.
        /// </summary>
        private void DragUnitsHorizontally(int row, float delta)
        {
            bool rowDraggedNotified = false;
            for (int i = 0; i < units.GetLength(0); i++)
            {
                Transform unit = units[i, row];
                if (fieldModel.SkipCell(i, row) || fieldModel.UnitIsMoveBlocker(i, row))
                {
                    continue;
                }

                int colNum = GetColByPosition(unit.transform.position);

                unit.transform.Translate(delta, 0f, 0f);

                float offsetX = 0f; // смещение юнита в виду того что он накладывается на пропускную клетку
                float bufX = 0f;
                int diff = GetColByPosition(unit.transform.position) - colNum;

                int currCol = colNum;

                // A unit already outside 0..Cols-1 that crossed no border this frame resets
                // dragDelta and snaps every unit back. The whole frame is abandoned, including the
                // units not yet moved.
                if (currCol < 0 || currCol > Cols - 1)
                {
                    if (diff == 0)
                    {
                        dragDelta = 0f;
                        AlignUnits();
                        return;
                    }
                }

                for (int j = 0; j < Mathf.Abs(diff); j++)
                {
                    currCol = currCol + (int) Mathf.Sign(diff);
                    bool normalPos = false;

                    while (!normalPos)
                    {
                        if (currCol < 0)
                        {
                            // Example: a unit leaving column 0 to the left gets offsetX = 8 *
                            // spacingHorizontal plus any skip offset so far and continues from
                            // column 7. Leaving column 7 to the right is the mirror case.
                            offsetX = 8 * spacingHorizontal + bufX;
                            currCol = 7;
                        }
                        else if (currCol > 7)
                        {
                            offsetX = -8 * spacingHorizontal + bufX;
                            currCol = 0;
                        }
                        else
                        {
                            if (fieldModel.SkipCell(currCol, row) || fieldModel.UnitIsMoveBlocker(currCol, row))
                            {
                                // An occupied cell is jumped over by one more spacing in the drag
                                // direction. bufX keeps the total, so a later wrap still includes
                                // it.
                                offsetX = offsetX + spacingHorizontal * Mathf.Sign(delta);
                                currCol = currCol + (int) Mathf.Sign(delta);

                                bufX = bufX + spacingHorizontal * Mathf.Sign(delta);
                            }
                            else
                            {
                                normalPos = true;
                            }
                        }
                    }
                }

                if (currCol != colNum)
                {
                    // Notified once per call, and only while mist exists on the field.
                    if (mistCellsCount > 0 && !rowDraggedNotified)
                    {
                        int dragRows = Mathf.RoundToInt(dragDelta / spacingHorizontal);
                        if (RowDragged != null)
                        {
                            RowDragged(row, dragRows);
                        }
                        rowDraggedNotified = true; // уведомляем один раз
                    }

                    PlayerUnit playerUnit = units[i, row].GetComponent<PlayerUnit>();
                    if (playerUnit != null)
                    {
                        if (fieldModel.nightField)
                        {
                            playerUnit.SetSleep(fieldModel.GetCellEffect(currCol, row) ==
                                                CellType.MATCHING_BLOCKER);
                        }

                        playerUnit.SetFear(fieldModel.GetCellEffect(currCol, row) == CellType.MIST);
                    }
                }

                // The wrap and skip offset is applied after the walk, so the unit is in its final
                // spot in the same frame.
                unit.transform.Translate(offsetX, 0f, 0f);
            }
        }

        /// <summary>
        /// The vertical counterpart of DragUnitsHorizontally. Only skip cells are jumped, and a
        /// wrap moves a unit by ±3 spacings. Rows grow downward, so a skip steps currRow by the
        /// sign of -delta. Every unit in the column is put at the deepest row's z while dragging.
        /// ColDragged is raised once per call for the first PlayerUnit that changes row, whether or
        /// not mist exists.
        /// </summary>
        private void DragUnitsVertically(int col, float delta)
        {
            bool rowDraggedNotified = false;
            float zOffset = -200f + zOffsetOnRow * (Rows - 1);
            for (int i = 0; i < 3; i++)
            {
                Transform unit = units[col, i];
                if (fieldModel.SkipCell(col, i))
                {
                    continue;
                }

                int rowNum = GetRowByPosition(unit.transform.position);
                unit.transform.Translate(0f, delta, 0f);
                float offsetY = 0f;
                float bufY = 0f;
                int diff = GetRowByPosition(unit.transform.position) - rowNum;
                int currRow = rowNum;

                // Same edge bailout as the horizontal drag: reset dragDelta, snap all units and
                // abandon the frame.
                if (currRow < 0 || currRow > Rows - 1)
                {
                    if (diff == 0)
                    {
                        dragDelta = 0;
                        AlignUnits();
                        return;
                    }
                }

                for (int j = 0; j < Mathf.Abs(diff); j++)
                {
                    currRow = currRow + (int) Mathf.Sign(diff);
                    bool normalPos = false;
                    while (!normalPos)
                    {
                        if (currRow < 0)
                        {
                            // Example: a unit pushed above row 0 moves down three rows (offsetY -3
                            // * spacingVertical plus any skip offset) and continues from row 2.
                            offsetY = -3 * spacingVertical + bufY;
                            currRow = 2;
                        }
                        else if (currRow > 2)
                        {
                            offsetY = 3 * spacingVertical + bufY;
                            currRow = 0;
                        }
                        else
                        {
                            if (fieldModel.SkipCell(col, currRow))
                            {
                                offsetY = offsetY + spacingVertical * Mathf.Sign(delta);
                                currRow = currRow + (int) Mathf.Sign(-delta);
                                bufY = bufY + spacingVertical * System.Math.Sign(delta);
                            }
                            else
                            {
                                normalPos = true;
                            }
                        }
                    }
                }

                PlayerUnit playerUnit = units[col, i].GetComponent<PlayerUnit>();
                if (currRow != rowNum && playerUnit != null)
                {
                    if (!rowDraggedNotified)
                    {
                        int dragCols = -Mathf.RoundToInt(dragDelta / spacingVertical);
                        if (ColDragged != null)
                        {
                            ColDragged(col, dragCols);
                        }

                        rowDraggedNotified = true; // уведомляем один раз
                    }

                    if (fieldModel.nightField)
                    {
                        playerUnit.SetSleep(
                            fieldModel.GetCellEffect(col, currRow) == CellType.MATCHING_BLOCKER);
                    }

                    playerUnit.SetFear(fieldModel.GetCellEffect(col, currRow) == CellType.MIST);
                }

                unit.transform.Translate(0f, offsetY, 0f);
                Vector3 bufPos = unit.transform.position;
                bufPos.z = zOffset;

                unit.transform.position = bufPos;

                // Mist of the unit's starting cell is attached again after the move, and its own z
                // is kept so it does not take the drag z.
                if (playerUnit != null && mistCells[col, i] != null)
                {
                    bufPos = mistCells[col, i].transform.position;
                    playerUnit.AttachMist(mistCells[col, i].transform);
                    bufPos.z = mistCells[col, i].transform.position.z;
                    mistCells[col, i].transform.position = bufPos;
                }
            }
        }

        /// <summary>
        /// Animates one round of matches from the model. Each consumed unit tweens into its master
        /// over matchingMoveTime, leaving a dummy in its cell. Quest events report every consumed
        /// and master unit with a count of 1. When the last tween ends, the model is asked to shift
        /// units and fill empty cells.
        /// </summary>
        private void OnUnitsMatched(List<KeyValuePair<CellIndex, CellIndex[]>> matchedUnits)
        {
            AudioManager.Instance.Notify(UnityEngine.Random.Range(0, 2) == 0 ? AudioManager.SoundEvent.MATCHING1 : AudioManager.SoundEvent.MATCHING2);
            BlockAllInput();
            if (currentBooster == null) // бустер не срабатывал, а матчинг был
            {
                // The first match of a move adds one to the move count even if countMove is false.
                // Later cascades in the same move find matchingWasOnLastMove set and countMove
                // cleared, so they do not count again.
                if (countMove || !matchingWasOnLastMove)
                {
                    moveNum++;
                    if (FieldMove != null)
                    {
                        FieldMove(moveNum);
                    }

                    countMove = false;
                }
            }

            matchingWasOnLastMove = true;

            Tweener lastTweener = null;
            Transform lastUnit = null;
            float moveTime = Settings.GetTimingSettings().matchingMoveTime;
            foreach (KeyValuePair<CellIndex, CellIndex[]> pair in matchedUnits)
            {
                Transform masterUnit = units[pair.Key.col, pair.Key.row];

                for (var j = 0; j < pair.Value.Length; j++)
                {
                    Transform unitToDestroy = units[pair.Value[j].col, pair.Value[j].row];
                    lastUnit = unitToDestroy;
                    lastTweener = unitToDestroy.transform
                        .DOMove(masterUnit.transform.position, moveTime).OnComplete(() =>
                        {
                            unitToDestroy.GetComponent<PlayerUnit>().DestroyOnMatching();
                        });
                    ScoresFXManager.CreateFXForMatching(
                        unitToDestroy.position - new Vector3(0, 0, 2), 0,
                        unitToDestroy.GetComponent<PlayerUnit>().Color());

                    PlayerUnit playerUnit = unitToDestroy.GetComponent<PlayerUnit>();
                    if (fieldModel.nightField && playerUnit != null)
                    {
                        playerUnit.SetSleep(false);
                    }
                    questsEventSender.NotifyObservers(QuestEventType.MATCH_KNIGHTS, new Dictionary<QuestEventParam, object> {
                        {QuestEventParam.KNIGHTS_COLOR, playerUnit.Color()},
                        {QuestEventParam.KNIGHTS_LEVEL, playerUnit.Level},
                        {QuestEventParam.KNIGHTS_NUM, 1}
                    });
                     
                    Vector3 bufPos = unitToDestroy.transform.position;
                    // The consumed unit keeps animating toward its master, while its cell is
                    // already a dummy at its old position.
                    units[pair.Value[j].col, pair.Value[j].row] = GameObjectsPool.CreateDummyObject().transform;
                    units[pair.Value[j].col, pair.Value[j].row].position = bufPos;
                }

                PlayerUnit masterPlayerUnit = masterUnit.GetComponent<PlayerUnit>();
                questsEventSender.NotifyObservers(QuestEventType.MATCH_KNIGHTS, new Dictionary<QuestEventParam, object>
                {
                    {QuestEventParam.KNIGHTS_COLOR, masterPlayerUnit.Color()},
                    {QuestEventParam.KNIGHTS_LEVEL, masterPlayerUnit.Level},
                    {QuestEventParam.KNIGHTS_NUM, 1}
                });
            }


            try
            {
                // All tweens start together with the same duration, so the last one started marks
                // the end. In DOTween OnComplete replaces the tweener's earlier callback, so the
                // last unit is destroyed here rather than by DestroyOnMatching. If no units were
                // consumed lastTweener is null, the exception is logged, and no offset is
                // requested.
                lastTweener.OnComplete(() =>
                {
                    lastUnit.GetComponent<PlayerFieldUnitBase>().Destroy();
                    Destroy(lastUnit.GetComponent<PlayerFieldUnitBase>());
                    fieldModel.MakeOffsetsAndFillEmptyCells();
                });
            }
            catch (NullReferenceException)
            {
                UnityEngine.Debug.LogError(string.Format("tweener is null, matches count {0}", matchedUnits.Count));
            }
        }

        /// <summary>
        /// Shifts units right by the column counts the model gives. Each moving unit tweens x +
        /// offset * spacingHorizontal after delayBeforeNewUnits. The destination's dummy returns to
        /// the pool, and the vacated cell gets a new dummy at the old position. Example: {(2,1): 3}
        /// slides the unit from column 2 to column 5 of row 1. Every source cell is expected to
        /// hold a PlayerUnit.
        /// </summary>
        private void OffsetUnits(Dictionary<CellIndex, int> offsets) // оффсет юнитов, индекс клетки - сдвиг на один горизонтальный спаун в юнитах. Новые юниты должны появиться после оффсета
        {
            BlockAllInput();
            Transform[,] tempTransforms = new Transform[8, 3];
            // A copy of all 24 cells is taken so each reassignment below reads the transform that
            // was in a cell before any shift.
            Array.Copy(units, tempTransforms, 24);
            float offsetDuration = Settings.GetTimingSettings().unitsMoveTimeOnPlayerField;
            foreach (KeyValuePair<CellIndex, int> pair in offsets)
            {
                float x = units[pair.Key.col, pair.Key.row].transform.position.x + pair.Value * spacingHorizontal;
                Vector3 currEmptyCellPosition = units[pair.Key.col, pair.Key.row].transform.position;
                // Only active objects are tweened, but the array is updated either way.
                // offsetTweener ends up holding the last tween started.
                if (units[pair.Key.col, pair.Key.row].gameObject.activeSelf)
                {
                    offsetTweener = units[pair.Key.col, pair.Key.row]
                        .transform.DOMoveX(x, offsetDuration).SetDelay(delayBeforeNewUnits).Play();
                }

                GameObject newCell = units[pair.Key.col + pair.Value, pair.Key.row].gameObject;
                if (newCell.GetComponent<PlayerFieldUnitBase>() == null)
                {
                    GameObjectsPool.ReturnObject(newCell);
                }

                PlayerUnit playerUnit = units[pair.Key.col, pair.Key.row].GetComponent<PlayerUnit>();
                if (fieldModel.GetCellEffect(pair.Key.col + pair.Value, pair.Key.row) == CellType.MIST)
                {
                    playerUnit.SetFear(true);
                }
                else
                {
                    playerUnit.SetFear(false);
                }


                units[pair.Key.col + pair.Value, pair.Key.row] = tempTransforms[pair.Key.col, pair.Key.row];
                units[pair.Key.col, pair.Key.row] = GameObjectsPool.CreateDummyObject().transform;
                units[pair.Key.col, pair.Key.row].transform.position = currEmptyCellPosition;
            }
        }

        /// <summary>
        /// With no new units, it waits for the pending offset tween, if any, and checks matches,
        /// ending the move when there are none. Otherwise each new cell gets a fresh unit that
        /// starts eight columns to the left and slides into its column after delayBeforeNewUnits.
        /// The last tween then either ends the move or, if matches remain, refreshes sleep states
        /// and alignment.
        /// </summary>
        private void OnNewUnitsAdded(List<CellIndex> unitCoords)
        {
            if (unitCoords.Count == 0)
            {
                if (offsetTweener != null)
                {
                    offsetTweener.OnComplete(() =>
                    {
                        offsetTweener = null;
                        if (!fieldModel.CheckMatches())
                        {
                            OnMoveEnd();
                        }
                    });
                }
                else
                {
                    if (!fieldModel.CheckMatches())
                    {
                        OnMoveEnd();
                    }
                }
            }
            else
            {
                // New units bring their own tweens to wait on, so the pending offset tween is
                // dropped.
                offsetTweener = null;
                Tweener nextTweener = null;
                float moveTime = Settings.GetTimingSettings().unitsMoveTimeOnPlayerField;
                for (var rowNum = 0; rowNum < 3; rowNum++)
                {
                    List<CellIndex> unitCoordsFiltered =
                        unitCoords.FindAll(item => item.row == rowNum);

                    for (var i = 0; i < unitCoordsFiltered.Count; i++)
                    {
                        var unit = UnitFactory.CreatePlayerUnit(fieldModel.GetUnitData(unitCoordsFiltered[i].col,
                            unitCoordsFiltered[i].row), false);
                        if (fieldModel.nightField)
                        {
                            unit.SetNight(true);
                        }
                        unit.transform.parent = unitsParent.transform;
                        GameObject oldGameObject =
                            units[unitCoordsFiltered[i].col, unitCoordsFiltered[i].row].gameObject;
                        if (oldGameObject.GetComponent<PlayerFieldUnitBase>() == null)
                        {
                            GameObjectsPool.ReturnObject(oldGameObject);
                        }

                        units[unitCoordsFiltered[i].col, unitCoordsFiltered[i].row] = unit.transform;
                        // Example: a unit for column 2 starts at column number -5, that is -8 + 2
                        // + 1, and slides to column number 3, one field-width to the right.
                        float positionX =
                            GetXByColNumber(-8 + unitCoordsFiltered[i].col + 1);
                        float finalX =
                            GetXByColNumber(unitCoordsFiltered[i].col + 1);
                        unit.transform.position = new Vector3(positionX, GetYByRowNumber(
                            unitCoordsFiltered[i].row) - spacingVertical, -200f + zOffsetOnRow *
                                                                          rowNum);
                        nextTweener = unit.transform.DOMoveX(finalX, moveTime)
                            .SetDelay(delayBeforeNewUnits)
                            .Play();

                        unit.ToggleHelp(helpActive);
                            
                        PlayerUnit playerUnit = unit as PlayerUnit;
                        if (playerUnit != null)
                        {
                            playerUnit.SetFear(fieldModel.GetCellEffect(unitCoordsFiltered[i].col, rowNum) == CellType.MIST);
                        }
                    }
                }

                // If unitCoords were non-empty nextTweener is set. It holds the last tween
                // created, and the row-by-row order means the last row's units were started last.
                nextTweener.OnComplete(() =>
                {
                    if (!fieldModel.CheckMatches())
                    {
                        if (IsMatchingTutorial())
                        {
                            TutorialMain.Instance.CompleteStep();
                            helperHint.Disable();
                            ((TutorialHint) helperHint).SetUnitsForHint(null);
                            countMove = false;
                        }

                        OnMoveEnd();
                    }
                    else
                    {
                        UpdateUnitsGraphics();
                        AlignUnits();
                    }
                });
            }
        }

        /// <summary>
        /// True for tutorial 2 at any step, and for tutorial 4 from step 4 on, because &amp;&amp;
        /// binds tighter than ||.
        /// </summary>
        private bool IsMatchingTutorial()
        {
            return TutorialMain.Instance.TutorialNumber == 2 ||
                   TutorialMain.Instance.TutorialNumber == 4 && !(TutorialMain.Instance.TutorialStep < 4);
        }

        /// <summary>
        /// End of every move chain. The move is counted here only when countMove is still set, that
        /// is when no match already counted it. Input and alignment are restored, and the model is
        /// told the move ended when the move was counted or matching happened. The flags are then
        /// reset and tutorial steps are completed: tutorial 8 step 3, and tutorial 4 step 3 once
        /// unit (1, 0) is green.
        /// </summary>
        private void OnMoveEnd()
        {
            if (countMove)
            {
                moveNum++;
                if (FieldMove != null)
                {
                    FieldMove(moveNum);
                }
            }


            AllowAllInput();
            AlignUnits();
            UpdateUnitsGraphics();
            if (countMove || matchingWasOnLastMove)
            {
                countMove = false;
                fieldModel.OnMoveEnded();
            }
            
            matchingWasOnLastMove = false;
            movementPlaying = false;
            if (TutorialMain.Instance.TutorialNumber == 8 && TutorialMain.Instance.TutorialStep == 3)
            {
                TutorialMain.Instance.CompleteStep();
            }
            else if (TutorialMain.Instance.TutorialNumber == 4 && TutorialMain.Instance.TutorialStep == 3 && fieldModel.GetUnitData(1, 0).color == PlayerUnitData.Color.GREEN)
            {
                TutorialMain.Instance.CompleteStep();
            }
        }

        /// <summary>
        /// расставляет юнитов по своим координатам
        /// </summary>
        private void AlignUnits()
        {
            // Snaps every PlayerUnit to its cell's local position under unitsParent, ((i+1) *
            // spacingHorizontal, -(k+1) * spacingVertical), keeping its z. Dummies are left where
            // they are.
            for (var i = 0; i < 8; i++)
            {
                for (var k = 0; k < 3; k++)
                {
                    Transform transform = units[i, k];
                    if (transform != null && transform.GetComponent<PlayerUnit>() != null)
                    {
                        Vector3 targetPosition =  transform.localPosition;
                        targetPosition.x = (i + 1) * spacingHorizontal;
                        targetPosition.y = -(k + 1) * spacingVertical;
                        transform.localPosition = targetPosition;
                    }
                }
            }
        }

        private void UpdateUnitsGraphics()
        {
            // On night fields a unit sleeps exactly when its cell is a matching blocker. Day
            // fields are left untouched.
            if (fieldModel.nightField)
            {
                for (int i = 0; i < fieldModel.Cols; i++)
                {
                    for (int k = 0; k < fieldModel.Rows; k++)
                    {
                        PlayerUnit unit = units[i, k].GetComponent<PlayerUnit>();
                        if (unit != null)
                        {
                            if (fieldModel.GetCellEffect(i, k) != CellType.MATCHING_BLOCKER)
                            {
                                unit.SetSleep(false);
                            }
                            else
                            {
                                unit.SetSleep(true);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Runs after wasFirstInitialization is already true, so InitializeField takes the slide-in
        /// path.
        /// </summary>
        private void CreateNewUnits()
        {
            matchingEnded = false;
            fieldModel.FillWithData();
            InitializeField(fieldModel);
        }
    }
}
