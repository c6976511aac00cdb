using Game.Base.Units;
using System;
using System.Collections.Generic;

namespace Game.Base
{
    /// <summary>
    /// Player grid of 8 columns and 3 rows; column 7 faces the enemy. It applies row and column
    /// moves, merges runs of MIN_MATCHING or more knights of one colour and level, shifts the
    /// remaining knights to the right and has the filler refill the left, keeps one undo state per
    /// move, applies the player-field boosters and counts the knights taking part in an attack.
    /// </summary>
    public class PlayerField : Field<PlayerUnitData>
    {
        public const int PLAYER_FIELD_COLS = 8;
        public const int PLAYER_FIELD_ROWS = 3;
        public const int MIN_MATCHING = 3;
        public const int COLORS_COUNT = 5;

        /// <summary>
        /// The field as it was before one move: copies of its units and its cell effects.
        /// undoWithBoosterUsage is set when a booster was applied after this state was taken, so
        /// returning to it takes the booster back too.
        /// </summary>
        public class FieldState
        {
            public PlayerUnitData[,] units;
            public CellType[,] cellsTypes;
            public bool undoWithBoosterUsage;
        }

        public event Action<List<KeyValuePair<CellIndex, CellIndex[]>>> UnitsMatched;
        public event Action<Dictionary<CellIndex, int>> offsetDone;
        public event Action<List<CellIndex>> newUnitsAdded;
        public event Action<CellIndex> MistAddedOnCell;
        public event Action<CellIndex> MistRemovedFromCell;
        public event UnitKilledDelegate UnitRemoved;

        // Initialisers run before the base constructor, which already fills the grid through the
        // filler; the helper from GetUndoInfoHelper keeps this very stack, so it is never replaced.
        private Stack<FieldState> undoStack = new Stack<FieldState>();
        private FieldState stateBeforeMove;
        private List<PlayerUnitData> unitsInAttack = new List<PlayerUnitData>();
        private bool mistRemovedOnMove;

        public PlayerField(IPlayerFieldFiller fieldFiller) : base(fieldFiller, PLAYER_FIELD_COLS, PLAYER_FIELD_ROWS)
        {
        }

        /// <summary>
        /// Knights counted by PrepareToAttack that have neither died nor been removed as bonus.
        /// </summary>
        public int UnitsLeft
        {
            get
            {
                return unitsInAttack.Count;
            }
        }

        public UndoStackInfoHelper GetUndoInfoHelper()
        {
            return new UndoStackInfoHelper(undoStack);
        }

        /// <summary>
        /// Petrification belongs to the unit, not the cell: it is added to the unit standing there
        /// and goes wherever that unit goes. Other effects stay with the cell.
        /// </summary>
        public override void SetCellEffect(int col, int row, CellType cellEffect)
        {
            if(cellEffect == CellType.PETRIFICATION_LEVEL1 || cellEffect == CellType.PETRIFICATION_LEVEL2)
            {
                PlayerUnitData unitData = fieldArray[col, row];
                if(unitData != null)
                {
                    unitData.AddEffect(cellEffect == CellType.PETRIFICATION_LEVEL1 ? PlayerUnitEffect.PETRIFICATION_LEVEL1 : PlayerUnitEffect.PETRIFICATION_LEVEL2);
                }
                return;
            }
            base.SetCellEffect(col, row, cellEffect);
        }

        /// <summary>
        /// Empties every cell; the fillers call it before laying out a new round. No knight of the
        /// new layout has been counted for an attack yet.
        /// </summary>
        public override void Reset()
        {
            for(int i = 0; i < Cols; i++)
            {
                for(int j = 0; j < Rows; j++)
                {
                    fieldArray[i, j] = null;
                }
            }
            unitsInAttack.Clear();
        }

        /// <summary>
        /// A cell is skipped by moves when its unit cannot move: a move blocker or a petrified
        /// knight. Empty cells move with their line.
        /// </summary>
        public bool SkipCell(int col, int row)
        {
            PlayerUnitData unitData = GetUnitData(col, row);
            return unitData != null && !unitData.CanMove();
        }

        public bool UnitIsMoveBlocker(int col, int row)
        {
            return GetUnitData(col, row) is MoveBlockerUnitData;
        }

        public bool UnitHasPetrification(int col, int row)
        {
            PlayerUnitData unitData = GetUnitData(col, row);
            return unitData != null && (unitData.HasEffect(PlayerUnitEffect.PETRIFICATION_LEVEL1) || unitData.HasEffect(PlayerUnitEffect.PETRIFICATION_LEVEL2));
        }

        /// <summary>
        /// A knight in a mist cell is afraid and does not attack; empty cells never attack.
        /// </summary>
        public bool CanUnitAttack(int col, int row)
        {
            PlayerUnitData unitData = GetUnitData(col, row);
            return unitData != null && unitData.CanAttack() && GetCellEffect(col, row) != CellType.MIST;
        }

        public bool FieldHasEffects()
        {
            for(int i = 0; i < Cols; i++)
            {
                for(int j = 0; j < Rows; j++)
                {
                    if(UnitHasPetrification(i, j) || GetCellEffect(i, j) == CellType.MIST)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each pair moves the unit of column Key of the row to column Value. The state before the
        /// first update of a move is kept for undo.
        /// </summary>
        public void UpdatePositionsHorizontally(List<KeyValuePair<int, int>> positions, int row)
        {
            SaveStateBeforeMove();
            PlayerUnitData[] rowUnits = new PlayerUnitData[Cols];
            for(int i = 0; i < Cols; i++)
            {
                rowUnits[i] = fieldArray[i, row];
            }
            for(int i = 0; i < positions.Count; i++)
            {
                fieldArray[positions[i].Value, row] = rowUnits[positions[i].Key];
            }
        }

        /// <summary>
        /// Each pair moves the unit of row Key of the column to row Value.
        /// </summary>
        public void UpdatePositionsVertically(List<KeyValuePair<int, int>> positions, int col)
        {
            SaveStateBeforeMove();
            PlayerUnitData[] colUnits = new PlayerUnitData[Rows];
            for(int i = 0; i < Rows; i++)
            {
                colUnits[i] = fieldArray[col, i];
            }
            for(int i = 0; i < positions.Count; i++)
            {
                fieldArray[col, positions[i].Value] = colUnits[positions[i].Key];
            }
        }

        public void CommitHorizontalMove(int row)
        {
            CommitMove();
        }

        public void CommitVerticalMove(int col)
        {
            CommitMove();
        }

        /// <summary>
        /// Finds every run of at least MIN_MATCHING connected knights of one colour and level
        /// (Matcher rules: petrified and matching-blocker cells take no part). The master of a run
        /// is its cell found first scanning from column 7 down, rows top to bottom, so the front
        /// cell of the run. The absorbed units leave the field, mist on any matched cell is
        /// dispelled, every petrified unit next to a matched cell loses one petrification level,
        /// UnitsMatched is raised, and then each master is upgraded with the summed attack and
        /// scores of its run. Returns whether any run was found.
        /// </summary>
        public bool CheckMatches()
        {
            List<KeyValuePair<CellIndex, CellIndex[]>> matchedUnits = new List<KeyValuePair<CellIndex, CellIndex[]>>();
            List<CellIndex> matches = new List<CellIndex>();
            bool[,] checkedCells = new bool[Cols, Rows];
            for(int i = Cols - 1; i >= 0; i--)
            {
                for(int j = 0; j < Rows; j++)
                {
                    PlayerUnitData unitData = fieldArray[i, j];
                    if(checkedCells[i, j] || unitData == null || unitData.color == PlayerUnitData.Color.NONE)
                    {
                        continue;
                    }
                    Matcher.GetMatchesForCell(i, j, this, matches);
                    for(int k = 0; k < matches.Count; k++)
                    {
                        checkedCells[matches[k].col, matches[k].row] = true;
                    }
                    if(matches.Count >= MIN_MATCHING)
                    {
                        CellIndex[] absorbedCells = new CellIndex[matches.Count - 1];
                        matches.CopyTo(1, absorbedCells, 0, absorbedCells.Length);
                        matchedUnits.Add(new KeyValuePair<CellIndex, CellIndex[]>(matches[0], absorbedCells));
                    }
                }
            }

            if(matchedUnits.Count == 0)
            {
                return false;
            }

            List<PlayerUnitData> petrifiedNeighbours = new List<PlayerUnitData>();
            for(int i = 0; i < matchedUnits.Count; i++)
            {
                CellIndex masterCell = matchedUnits[i].Key;
                DispelMist(masterCell);
                AddPetrifiedNeighbours(masterCell, petrifiedNeighbours);
                CellIndex[] absorbedCells = matchedUnits[i].Value;
                for(int k = 0; k < absorbedCells.Length; k++)
                {
                    DispelMist(absorbedCells[k]);
                    AddPetrifiedNeighbours(absorbedCells[k], petrifiedNeighbours);
                }
            }
            for(int i = 0; i < petrifiedNeighbours.Count; i++)
            {
                petrifiedNeighbours[i].RemovePetrification();
            }

            MergeUnits(matchedUnits);
            return true;
        }

        /// <summary>
        /// Every knight that can move slides right over empty cells as far as it can, passing
        /// cells held by units that cannot move, which keep their place; the order of knights in a
        /// row is kept. offsetDone gets the shift of each moved cell, listed per row from the
        /// front, the order the view must move them in. The cells left empty are then given to the
        /// filler, and newUnitsAdded gets those it filled (the list may be empty).
        /// </summary>
        public void MakeOffsetsAndFillEmptyCells()
        {
            Dictionary<CellIndex, int> offsets = new Dictionary<CellIndex, int>();
            for(int j = 0; j < Rows; j++)
            {
                List<int> freeCols = new List<int>();
                List<int> unitCols = new List<int>();
                for(int i = Cols - 1; i >= 0; i--)
                {
                    if(SkipCell(i, j))
                    {
                        continue;
                    }
                    freeCols.Add(i);
                    if(fieldArray[i, j] != null)
                    {
                        unitCols.Add(i);
                    }
                }
                for(int k = 0; k < unitCols.Count; k++)
                {
                    int offset = freeCols[k] - unitCols[k];
                    if(offset > 0)
                    {
                        offsets.Add(new CellIndex(unitCols[k], j), offset);
                        fieldArray[freeCols[k], j] = fieldArray[unitCols[k], j];
                        fieldArray[unitCols[k], j] = null;
                    }
                }
            }
            if(offsetDone != null)
            {
                offsetDone(offsets);
            }

            List<CellIndex> emptyCells = new List<CellIndex>();
            for(int j = 0; j < Rows; j++)
            {
                for(int i = 0; i < Cols; i++)
                {
                    if(fieldArray[i, j] == null)
                    {
                        emptyCells.Add(new CellIndex(i, j));
                    }
                }
            }
            ((IPlayerFieldFiller)fieldFiller).FillEmptyCells(this, emptyCells.ToArray());

            List<CellIndex> newUnits = emptyCells.FindAll(cell => fieldArray[cell.col, cell.row] != null);
            if(newUnitsAdded != null)
            {
                newUnitsAdded(newUnits);
            }
        }

        /// <summary>
        /// Mist that was not dispelled during the move spreads to one random cell without effects
        /// next to a mist cell.
        /// </summary>
        public void OnMoveEnded()
        {
            if(!mistRemovedOnMove)
            {
                List<CellIndex> cellsForMist = new List<CellIndex>();
                for(int i = 0; i < Cols; i++)
                {
                    for(int j = 0; j < Rows; j++)
                    {
                        if(GetCellEffect(i, j) == CellType.MIST)
                        {
                            AddCellForMist(i - 1, j, cellsForMist);
                            AddCellForMist(i + 1, j, cellsForMist);
                            AddCellForMist(i, j - 1, cellsForMist);
                            AddCellForMist(i, j + 1, cellsForMist);
                        }
                    }
                }
                if(cellsForMist.Count > 0)
                {
                    CellIndex cell = cellsForMist[UnityEngine.Random.Range(0, cellsForMist.Count)];
                    SetCellEffect(cell.col, cell.row, CellType.MIST);
                    if(MistAddedOnCell != null)
                    {
                        MistAddedOnCell(cell);
                    }
                }
            }
            mistRemovedOnMove = false;
        }

        /// <summary>
        /// Goes back movesCount moves, or as many as were kept: the field becomes the state from
        /// before the oldest of them.
        /// </summary>
        public void ReturnPreviousModelState(int movesCount)
        {
            FieldState state = null;
            for(int i = 0; i < movesCount && undoStack.Count > 0; i++)
            {
                state = undoStack.Pop();
            }
            if(state == null)
            {
                return;
            }
            fieldArray = state.units;
            cellsTypes = state.cellsTypes;
            stateBeforeMove = null;
            mistRemovedOnMove = false;
        }

        public void ClearUndo()
        {
            undoStack.Clear();
            stateBeforeMove = null;
        }

        /// <summary>
        /// Raises the level of every movable knight of the colour that is below the max level.
        /// </summary>
        public void ApplyTrainingBooster(PlayerUnitData.Color color)
        {
            MarkBoosterUsage();
            int maxLevel = Settings.GetPlayerSettings().maxLevel;
            for(int i = 0; i < Cols; i++)
            {
                for(int j = 0; j < Rows; j++)
                {
                    PlayerUnitData unitData = fieldArray[i, j];
                    if(unitData != null && unitData.color == color && !SkipCell(i, j) && unitData.Level < maxLevel)
                    {
                        unitData.UpgradeUnit();
                    }
                }
            }
        }

        /// <summary>
        /// Every knight of targetColor without petrification becomes newColor.
        /// </summary>
        public void ApplyColoringBooster(PlayerUnitData.Color targetColor, PlayerUnitData.Color newColor)
        {
            MarkBoosterUsage();
            for(int i = 0; i < Cols; i++)
            {
                for(int j = 0; j < Rows; j++)
                {
                    PlayerUnitData unitData = fieldArray[i, j];
                    if(unitData != null && unitData.color == targetColor && !UnitHasPetrification(i, j))
                    {
                        unitData.color = newColor;
                        unitData.ChangeColor(newColor);
                    }
                }
            }
        }

        /// <summary>
        /// Pulls every other movable knight of the picked knight's colour, of any level, into it
        /// as one merge (UnitsMatched, then the upgrade with the summed attack). False, with the
        /// field unchanged, when there is no such knight.
        /// </summary>
        public bool TryApplyUnionBooster(int col, int row)
        {
            PlayerUnitData masterData = GetUnitData(col, row);
            if(masterData == null || masterData.color == PlayerUnitData.Color.NONE || SkipCell(col, row))
            {
                return false;
            }
            List<CellIndex> absorbedCells = new List<CellIndex>();
            for(int i = 0; i < Cols; i++)
            {
                for(int j = 0; j < Rows; j++)
                {
                    PlayerUnitData unitData = fieldArray[i, j];
                    if((i != col || j != row) && unitData != null && unitData.color == masterData.color && !SkipCell(i, j))
                    {
                        absorbedCells.Add(new CellIndex(i, j));
                    }
                }
            }
            if(absorbedCells.Count == 0)
            {
                return false;
            }

            MarkBoosterUsage();
            List<KeyValuePair<CellIndex, CellIndex[]>> matchedUnits = new List<KeyValuePair<CellIndex, CellIndex[]>>();
            matchedUnits.Add(new KeyValuePair<CellIndex, CellIndex[]>(new CellIndex(col, row), absorbedCells.ToArray()));
            MergeUnits(matchedUnits);
            return true;
        }

        /// <summary>
        /// Clears one petrification from every petrified knight and all mist.
        /// </summary>
        public void ApplyCleanseBooster()
        {
            MarkBoosterUsage();
            for(int i = 0; i < Cols; i++)
            {
                for(int j = 0; j < Rows; j++)
                {
                    if(UnitHasPetrification(i, j))
                    {
                        fieldArray[i, j].CleanseEffects();
                    }
                    DispelMist(new CellIndex(i, j));
                }
            }
        }

        /// <summary>
        /// Adds a level 1 attack to every knight through the upgrade by summed attack, which shows
        /// it as an aura.
        /// </summary>
        public void ApplyAttackAuraStartupBooster()
        {
            int auraValue = Settings.GetPlayerSettings().attackLevel1;
            for(int i = 0; i < Cols; i++)
            {
                for(int j = 0; j < Rows; j++)
                {
                    PlayerUnitData unitData = fieldArray[i, j];
                    if(unitData != null && unitData.color != PlayerUnitData.Color.NONE)
                    {
                        unitData.UpgradeUnit(unitData.AttackValue + auraValue, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Counts the knights that can attack now; each death or bonus removal of one of them
        /// lowers UnitsLeft and raises UnitRemoved.
        /// </summary>
        public void PrepareToAttack()
        {
            unitsInAttack.Clear();
            for(int i = 0; i < Cols; i++)
            {
                for(int j = 0; j < Rows; j++)
                {
                    if(CanUnitAttack(i, j))
                    {
                        unitsInAttack.Add(fieldArray[i, j]);
                        fieldArray[i, j].AddKilledHandler(OnUnitKilled);
                    }
                }
            }
        }

        /// <summary>
        /// The knight leaves the field after running off for bonus scores.
        /// </summary>
        public void RemoveUnitAsBonus(PlayerUnitData unitData)
        {
            for(int i = 0; i < Cols; i++)
            {
                for(int j = 0; j < Rows; j++)
                {
                    if(fieldArray[i, j] == unitData)
                    {
                        fieldArray[i, j] = null;
                    }
                }
            }
            OnUnitRemoved(unitData);
        }

        private void OnUnitKilled(UnitData unitData)
        {
            OnUnitRemoved(unitData as PlayerUnitData);
        }

        private void OnUnitRemoved(PlayerUnitData unitData)
        {
            if(unitsInAttack.Remove(unitData) && UnitRemoved != null)
            {
                UnitRemoved();
            }
        }

        /// <summary>
        /// Every commit keeps the state from before the move, as ScoresManager keeps the scores,
        /// and ends in UnitsMatched or, with no match, in newUnitsAdded.
        /// </summary>
        private void CommitMove()
        {
            undoStack.Push(stateBeforeMove ?? CreateState());
            stateBeforeMove = null;
            if(!CheckMatches())
            {
                MakeOffsetsAndFillEmptyCells();
            }
        }

        /// <summary>
        /// Takes the absorbed units off the field, raises UnitsMatched while every unit still has
        /// its old level, then upgrades each master with the attack and scores of its whole run.
        /// </summary>
        private void MergeUnits(List<KeyValuePair<CellIndex, CellIndex[]>> matchedUnits)
        {
            int[] attackSumms = new int[matchedUnits.Count];
            int[] scoresForMatching = new int[matchedUnits.Count];
            for(int i = 0; i < matchedUnits.Count; i++)
            {
                PlayerUnitData masterData = fieldArray[matchedUnits[i].Key.col, matchedUnits[i].Key.row];
                attackSumms[i] = masterData.AttackValue;
                scoresForMatching[i] = masterData.Scores;
                CellIndex[] absorbedCells = matchedUnits[i].Value;
                for(int k = 0; k < absorbedCells.Length; k++)
                {
                    PlayerUnitData unitData = fieldArray[absorbedCells[k].col, absorbedCells[k].row];
                    attackSumms[i] += unitData.AttackValue;
                    scoresForMatching[i] += unitData.Scores;
                    fieldArray[absorbedCells[k].col, absorbedCells[k].row] = null;
                }
            }

            if(UnitsMatched != null)
            {
                UnitsMatched(matchedUnits);
            }

            for(int i = 0; i < matchedUnits.Count; i++)
            {
                fieldArray[matchedUnits[i].Key.col, matchedUnits[i].Key.row].UpgradeUnit(attackSumms[i], scoresForMatching[i]);
            }
        }

        private void AddPetrifiedNeighbours(CellIndex cell, List<PlayerUnitData> petrifiedUnits)
        {
            AddPetrifiedUnit(cell.col - 1, cell.row, petrifiedUnits);
            AddPetrifiedUnit(cell.col + 1, cell.row, petrifiedUnits);
            AddPetrifiedUnit(cell.col, cell.row - 1, petrifiedUnits);
            AddPetrifiedUnit(cell.col, cell.row + 1, petrifiedUnits);
        }

        private void AddPetrifiedUnit(int col, int row, List<PlayerUnitData> petrifiedUnits)
        {
            if(col >= 0 && col < Cols && row >= 0 && row < Rows && UnitHasPetrification(col, row) && !petrifiedUnits.Contains(fieldArray[col, row]))
            {
                petrifiedUnits.Add(fieldArray[col, row]);
            }
        }

        private void AddCellForMist(int col, int row, List<CellIndex> cellsForMist)
        {
            if(col >= 0 && col < Cols && row >= 0 && row < Rows && GetCellEffect(col, row) == CellType.NONE && !cellsForMist.Contains(new CellIndex(col, row)))
            {
                cellsForMist.Add(new CellIndex(col, row));
            }
        }

        private void DispelMist(CellIndex cell)
        {
            if(GetCellEffect(cell.col, cell.row) == CellType.MIST)
            {
                RemoveCellEffect(cell.col, cell.row);
                mistRemovedOnMove = true;
                if(MistRemovedFromCell != null)
                {
                    MistRemovedFromCell(cell);
                }
            }
        }

        /// <summary>
        /// A booster used after the last kept state is taken back when the field returns to it.
        /// </summary>
        private void MarkBoosterUsage()
        {
            if(undoStack.Count > 0)
            {
                undoStack.Peek().undoWithBoosterUsage = true;
            }
        }

        private void SaveStateBeforeMove()
        {
            if(stateBeforeMove == null)
            {
                stateBeforeMove = CreateState();
            }
        }

        /// <summary>
        /// Copies hold colour, level, aura and petrification; the field's own units stay with
        /// their views.
        /// </summary>
        private FieldState CreateState()
        {
            FieldState state = new FieldState();
            state.units = new PlayerUnitData[Cols, Rows];
            state.cellsTypes = (CellType[,])cellsTypes.Clone();
            for(int i = 0; i < Cols; i++)
            {
                for(int j = 0; j < Rows; j++)
                {
                    PlayerUnitData unitData = fieldArray[i, j];
                    if(unitData is MoveBlockerUnitData)
                    {
                        state.units[i, j] = new MoveBlockerUnitData();
                    }
                    else if(unitData != null)
                    {
                        PlayerUnitData copy = new PlayerUnitData(unitData.color, unitData.Level, unitData.AttackAura);
                        if(unitData.HasEffect(PlayerUnitEffect.PETRIFICATION_LEVEL1))
                        {
                            copy.AddEffect(PlayerUnitEffect.PETRIFICATION_LEVEL1);
                        }
                        if(unitData.HasEffect(PlayerUnitEffect.PETRIFICATION_LEVEL2))
                        {
                            copy.AddEffect(PlayerUnitEffect.PETRIFICATION_LEVEL2);
                        }
                        state.units[i, j] = copy;
                    }
                }
            }
            return state;
        }
    }
}
