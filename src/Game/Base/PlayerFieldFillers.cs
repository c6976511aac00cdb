/*
 * Builds and refills the player's match board from a LevelConfig through three IPlayerFieldFiller
 * variants. CreateFieldData lays out one round per call and advances a private round counter, so
 * the order of calls picks the round. Each round copies fixed units, blockers and cell effects
 * from the config, then gives remaining empty cells random colors. Each random color is stepped
 * until the cell forms no MIN_MATCHING run. FillEmptyCells colors the cells the caller passes in.
 * The tweaked filler first scans the board for level-1 pairs and ranks colors in colorsOrder,
 * then, per cell, forces an immediate match, seeks a one-move match, or avoids one, steered by a
 * difficulty-table probability.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Base.Units;
using Game.Base.Configs;
using System.Linq;

namespace Game.Base
{
    /// <summary>
    /// Reads levelConfig.rounds by roundNumber, so successive CreateFieldData calls build rounds 0,
    /// 1, 2 and so on, and FillEmptyCells follows randomType.
    /// </summary>
    internal class PlayerFieldFillerFromConfig : IPlayerFieldFiller
    {
        private readonly LevelConfig levelConfig;
        /// <summary>
        /// Starts at 0 and only grows, by one at the end of every CreateFieldData call.
        /// </summary>
        private int roundNumber;

        public PlayerFieldFillerFromConfig(LevelConfig config)
        {
            levelConfig = config;
        }

        public void CreateFieldData(Field<PlayerUnitData> fieldData)
        {
            // Once every configured round has been built, the board is a boss floor: no config
            // cell is read and every empty cell gets a random color at level 1. Example: with 3
            // rounds in the config, the fourth call and all later ones take this path.
            bool isBossFloor = false;
            if (roundNumber >= levelConfig.rounds.Count)
            {
                isBossFloor = true;
            }
            // Reset comes before any placement so no unit from the previous round survives; the
            // second pass relies on null meaning an empty cell.
            fieldData.Reset();
            var matchesCells = new List<CellIndex>();

            if (!isBossFloor)
            {
                // First pass copies only what the config fixes: a PLAYER_UNIT with a real color
                // keeps that color and level, a BLOCKER_UNIT becomes a MoveBlockerUnitData, and a
                // PLAYER_UNIT whose color is NONE stays empty for the second pass to color.
                for (int col = 0; col < PlayerField.PLAYER_FIELD_COLS; col++)
                {
                    for (var row = 0; row < PlayerField.PLAYER_FIELD_ROWS; row++)
                    {
                        // playerCells is indexed column first, then row.
                        var cell = levelConfig.rounds[roundNumber].playerCells[col][row];
                        if (cell.unitType == PlayerFieldUnitType.PLAYER_UNIT)
                        {
                            if (cell.unitColor != PlayerUnitData.Color.NONE)
                            {
                                var color = cell.unitColor;
                                var unit = new PlayerUnitData(color, cell.unitLevel);
                                fieldData.SetUnitData(col, row, unit);
                            }
                        }
                        else if (cell.unitType == PlayerFieldUnitType.BLOCKER_UNIT)
                        {
                            fieldData.SetUnitData(col, row, new MoveBlockerUnitData());
                        }
                    }
                }
            }

            // Second pass runs column by column, so each random unit is tested only against units
            // already on the board: fixed ones from the first pass and random ones placed earlier
            // in this pass.
            for (int col = 0; col < PlayerField.PLAYER_FIELD_COLS; col++)
            {
                for (var row = 0; row < PlayerField.PLAYER_FIELD_ROWS; row++)
                {
                    if (fieldData.GetUnitData(col, row) == null)
                    {
                        // Random.Range with int bounds excludes the upper bound, so this picks any
                        // enum value from 1 to the last and never 0, which this code treats as
                        // NONE.
                        var color = (PlayerUnitData.Color) UnityEngine.Random.Range(1, Enum.GetValues(typeof(PlayerUnitData.Color)).Length);
                        // The level comes from the config cell even when that cell had NONE color;
                        // boss floors use level 1.
                        var level = isBossFloor ? 1 : levelConfig.rounds[roundNumber].playerCells[col][row].unitLevel;
                        var unit = new PlayerUnitData(color, level);
                        fieldData.SetUnitData(col, row, unit);
                        Matcher.GetMatchesForCell(col, row, fieldData, matchesCells);
                        // Steps the color until Matcher reports fewer than MIN_MATCHING cells, so
                        // the new board starts with no ready-made match: PURPLE wraps to BLUE, any
                        // other color moves to the next enum value. The list is cleared before
                        // each re-query and after the cell settles, so every query starts from an
                        // empty list.
                        while (matchesCells.Count >= PlayerField.MIN_MATCHING)
                        {
                            matchesCells.Clear();
                            if (unit.color == PlayerUnitData.Color.PURPLE)
                            {
                                unit.color = PlayerUnitData.Color.BLUE;
                            }
                            else
                            {
                                unit.color = unit.color + 1;
                            }
                            Matcher.GetMatchesForCell(col, row, fieldData, matchesCells);
                        }
                        matchesCells.Clear();
                    }
                    // Effects are applied for every config cell, empty or fixed, at the col and
                    // row stored in the config cell itself; boss floors get no effects.
                    if(!isBossFloor) {
                        var cell = levelConfig.rounds[roundNumber].playerCells[col][row];
                        for (int c = 0; c < cell.cellEffects.Count; c++)
                        {
                            fieldData.SetCellEffect(cell.col, cell.row, cell.cellEffects[c]);
                        }
                    }
                }
            }
            // The night flag is copied on every call, boss floors included.
            fieldData.nightField = levelConfig.nightLevel;
            // Advancing here makes the next call build the next round, so calling twice for one
            // round skips a round.
            roundNumber++;
        }

        /// <summary>
        /// Colors cellsToFill in array order. A cell gets a random color only when randomType is
        /// EVERYTHING; otherwise it starts as NONE. A cell that shares its row with the entry
        /// before it is stepped one color (PURPLE to BLUE) when it equals previousUnitColor.
        /// </summary>
        public void FillEmptyCells(PlayerField field, CellIndex[] cellsToFill)
        {
            PlayerUnitData.Color previousUnitColor = PlayerUnitData.Color.NONE;
            for (int i = 0; i < cellsToFill.Length; i++)
            {
                var randomColor = PlayerUnitData.Color.NONE;
                int colorCount = Enum.GetValues(typeof (PlayerUnitData.Color)).Length;
                //Assume that 0 is NONE color
                var startIndex = 1;
                var randomIndex = UnityEngine.Random.Range(startIndex, colorCount);

                if (levelConfig.randomType == LevelConfig.RandomType.EVERYTHING)
                {
                    randomColor = (PlayerUnitData.Color) randomIndex;
                }
                
                var newUnit = new PlayerUnitData(randomColor);
                var index = cellsToFill[i];
                // previousUnitColor is written only in this same-row branch, so the first entry
                // never sets it, and after a row change it keeps the value from the last same-row
                // pair.
                if (i > 0)
                {
                    if (cellsToFill[i - 1].row == index.row)
                    {
                        if (newUnit.color == previousUnitColor)
                        {
                            if (newUnit.color == PlayerUnitData.Color.PURPLE)
                            {
                                newUnit.color = PlayerUnitData.Color.BLUE;
                            }
                            else
                            {
                                newUnit.color = newUnit.color + 1;
                            }
                        }
                        previousUnitColor = newUnit.color;
                    }
                }
                // The unit is placed at once, but later entries compare against previousUnitColor
                // rather than reading the board.
                field.SetUnitData(index.col, index.row, newUnit);
            }
        }

        /// <summary>
        /// In this class FillEmptyCells gives random colors only when this value is EVERYTHING.
        /// </summary>
        public LevelConfig.RandomType RandomType
        {
            get
            {
                return levelConfig.randomType;
            }
        }
    }


    /// <summary>
    /// Same round layout as PlayerFieldFillerFromConfig, but refills cells with colors chosen from
    /// an analysis of the current board and a dynamic difficulty table rather than plain random
    /// picks.
    /// </summary>
    internal class PlayerFieldFillerFromConfigWithTweaks : IPlayerFieldFiller
    {
        private readonly LevelConfig levelConfig;
        private int roundNumber;
        /// <summary>
        /// Per color, how many non-overlapping level-1 pairs FillEmptyCells found on the board;
        /// rebuilt on each FillEmptyCells call and used only to sort colorsOrder.
        /// </summary>
        private Dictionary<PlayerUnitData.Color, int> colorsCount = new Dictionary<PlayerUnitData.Color, int>(PlayerField.COLORS_COUNT);
        /// <summary>
        /// Per color, rows lying next to a found pair, where that color may complete a match with
        /// one move; a row appears at most once per color because every add checks Contains first.
        /// </summary>
        private Dictionary<PlayerUnitData.Color, List<int>> adjacentRows = new Dictionary<PlayerUnitData.Color, List<int>>();
        /// <summary>
        /// After FillEmptyCells sorts it, ascending by colorsCount: index 0 holds the color with
        /// the fewest pairs and the last index the most. Array.Sort is not stable, so tied colors
        /// may land in any order.
        /// </summary>
        private PlayerUnitData.Color[] colorsOrder = new PlayerUnitData.Color[5] { PlayerUnitData.Color.RED, PlayerUnitData.Color.GREEN,
                                                                                    PlayerUnitData.Color.BLUE, PlayerUnitData.Color.YELLOW, PlayerUnitData.Color.PURPLE };

        /// <summary>
        ///  Количество последних уровней, для которых возможно применить донаборы
        /// </summary>
        const int MAX_AUTOMATCHING_LEVEL = 15;

        /// <summary>
        /// Together these two give the percent chance, per filled cell, of picking a color that
        /// leaves a one-move match.
        /// </summary>
        private StrengthCalculationHelper progressCalculator;
        private DynamicDifficultyConfig currentDifficultyTable;


        public PlayerFieldFillerFromConfigWithTweaks(LevelConfig config, StrengthCalculationHelper progressCalculator, DynamicDifficultyConfig currentDifficultyTable)
        {
            levelConfig = config;

            // One list per color is created once here and only cleared, never replaced, in
            // FillEmptyCells.
            adjacentRows[PlayerUnitData.Color.RED] = new List<int>(PlayerField.MIN_MATCHING);
            adjacentRows[PlayerUnitData.Color.GREEN] = new List<int>(PlayerField.MIN_MATCHING);
            adjacentRows[PlayerUnitData.Color.BLUE] = new List<int>(PlayerField.MIN_MATCHING);
            adjacentRows[PlayerUnitData.Color.YELLOW] = new List<int>(PlayerField.MIN_MATCHING);
            adjacentRows[PlayerUnitData.Color.PURPLE] = new List<int>(PlayerField.MIN_MATCHING);

            this.progressCalculator = progressCalculator;
            this.currentDifficultyTable = currentDifficultyTable;
        }

        /// <summary>
        /// Exposed for callers; this class's fill methods never read randomType.
        /// </summary>
        public LevelConfig.RandomType RandomType
        {
            get { return levelConfig.randomType; }
        }




        /// <summary>
        /// The same formula FillEmptyCells evaluates for each cell, from current level progress and
        /// the percent of moves left.
        /// </summary>
        public float OneMoveMatchingProbability
        {
            get { return currentDifficultyTable.GetOneMoveMatchingProbability(progressCalculator.GetLevelProgress(), progressCalculator.GetMovesLeftPercent()); }
        }


        /// <summary>
        /// Same layout as the base filler's CreateFieldData: Reset, config units and blockers,
        /// random non-matching fill, cell effects, night flag, then round advance; past the last
        /// configured round it builds a random level-1 boss floor.
        /// </summary>
        public void CreateFieldData(Field<PlayerUnitData> fieldData)
        {
            bool isBossFloor = false;
            if (roundNumber >= levelConfig.rounds.Count)
            {
                isBossFloor = true;
            }
            fieldData.Reset();
            var matchesCells = new List<CellIndex>();

            if (!isBossFloor)
            {
                for (int col = 0; col < PlayerField.PLAYER_FIELD_COLS; col++)
                {
                    for (var row = 0; row < PlayerField.PLAYER_FIELD_ROWS; row++)
                    {
                        var cell = levelConfig.rounds[roundNumber].playerCells[col][row];
                        if (cell.unitType == PlayerFieldUnitType.PLAYER_UNIT)
                        {
                            if (cell.unitColor != PlayerUnitData.Color.NONE)
                            {
                                var color = cell.unitColor;
                                var unit = new PlayerUnitData(color, cell.unitLevel);
                                fieldData.SetUnitData(col, row, unit);
                            }
                        }
                        else if (cell.unitType == PlayerFieldUnitType.BLOCKER_UNIT)
                        {
                            fieldData.SetUnitData(col, row, new MoveBlockerUnitData());
                        }
                    }
                }
            }

            for (int col = 0; col < PlayerField.PLAYER_FIELD_COLS; col++)
            {
                for (var row = 0; row < PlayerField.PLAYER_FIELD_ROWS; row++)
                {
                    if (fieldData.GetUnitData(col, row) == null)
                    {
                        var color = (PlayerUnitData.Color)UnityEngine.Random.Range(1, Enum.GetValues(typeof(PlayerUnitData.Color)).Length);
                        var level = isBossFloor ? 1 : levelConfig.rounds[roundNumber].playerCells[col][row].unitLevel;
                        var unit = new PlayerUnitData(color, level);
                        fieldData.SetUnitData(col, row, unit);
                        Matcher.GetMatchesForCell(col, row, fieldData, matchesCells);
                        // Same stepping as the base filler: PURPLE wraps to BLUE, others advance
                        // one enum value, until Matcher reports fewer than MIN_MATCHING cells.
                        while (matchesCells.Count >= PlayerField.MIN_MATCHING)
                        {
                            matchesCells.Clear();
                            if (unit.color == PlayerUnitData.Color.PURPLE)
                            {
                                unit.color = PlayerUnitData.Color.BLUE;
                            }
                            else
                            {
                                unit.color = unit.color + 1;
                            }
                            Matcher.GetMatchesForCell(col, row, fieldData, matchesCells);
                        }
                        matchesCells.Clear();
                    }
                    if (!isBossFloor)
                    {
                        var cell = levelConfig.rounds[roundNumber].playerCells[col][row];
                        for (int c = 0; c < cell.cellEffects.Count; c++)
                        {                            
                            fieldData.SetCellEffect(cell.col, cell.row, cell.cellEffects[c]);
                        }
                    }
                }
            }
            fieldData.nightField = levelConfig.nightLevel;
            roundNumber++;
        }

        /// <summary>
        /// Plain random refill: every cell gets a random color regardless of randomType, with the
        /// same same-row stepping against previousUnitColor as the base filler.
        /// </summary>
        public void FillEmptyCellsWithRandom(PlayerField field, CellIndex[] cellsToFill)
        {
            PlayerUnitData.Color previousUnitColor = PlayerUnitData.Color.NONE;
            for (int i = 0; i < cellsToFill.Length; i++)
            {
                var randomColor = PlayerUnitData.Color.NONE;
                int colorCount = Enum.GetValues(typeof(PlayerUnitData.Color)).Length;
                //Assume that 0 is NONE color
                var startIndex = 1;
                // The int overload excludes colorCount, so value 0 (NONE) never comes up here.
                var randomIndex = UnityEngine.Random.Range(startIndex, colorCount);
                
                randomColor = (PlayerUnitData.Color)randomIndex;                

                var newUnit = new PlayerUnitData(randomColor);
                var index = cellsToFill[i];
                if (i > 0)
                {
                    if (cellsToFill[i - 1].row == index.row)
                    {
                        if (newUnit.color == previousUnitColor)
                        {
                            if (newUnit.color == PlayerUnitData.Color.PURPLE)
                            {
                                newUnit.color = PlayerUnitData.Color.BLUE;
                            }
                            else
                            {
                                newUnit.color = newUnit.color + 1;
                            }
                        }
                        previousUnitColor = newUnit.color;
                    }
                }
                field.SetUnitData(index.col, index.row, newUnit);
            }
        }

        /// <summary>
        /// Refill entry point. Empty input does nothing, and DefaultRandomMatching hands off to
        /// FillEmptyCellsWithRandom. Otherwise the board is analysed once, then cells are filled in
        /// array order, so later cells see units already placed for earlier ones while colorsCount
        /// and adjacentRows keep the values measured before filling.
        /// </summary>
        public void FillEmptyCells(PlayerField field, CellIndex[] cellsToFill)
        {
            if (cellsToFill.Length == 0)
            {
                return;
            }

            //Random matching
            if (PlayerParams.DefaultRandomMatching)
            {
                FillEmptyCellsWithRandom(field, cellsToFill);
                return;
            }

            List<CellIndex> matches = new List<CellIndex>();
            List<CellIndex> allMatches = new List<CellIndex>();

            // Both per-color tables restart empty for this call; Clear must come first because
            // Dictionary.Add throws on a key that already exists.
            colorsCount.Clear();
            colorsCount.Add(PlayerUnitData.Color.RED, 0);
            adjacentRows[PlayerUnitData.Color.RED].Clear();

            colorsCount.Add(PlayerUnitData.Color.GREEN, 0);
            adjacentRows[PlayerUnitData.Color.GREEN].Clear();

            colorsCount.Add(PlayerUnitData.Color.BLUE, 0);
            adjacentRows[PlayerUnitData.Color.BLUE].Clear();

            colorsCount.Add(PlayerUnitData.Color.PURPLE, 0);
            adjacentRows[PlayerUnitData.Color.PURPLE].Clear();

            colorsCount.Add(PlayerUnitData.Color.YELLOW, 0);
            adjacentRows[PlayerUnitData.Color.YELLOW].Clear();

            //Сбор информации о количестве минимальных матчей и ярусах, смежных к этим матчам
            for (int col = 0; col < field.Cols; col++)
            {
                for (int row = 0; row < field.Rows; row++)
                {
                    // Move blockers are skipped, and only level-1 units are passed to Matcher,
                    // with 2 as its count argument.
                    if (field.UnitIsMoveBlocker(col, row))
                    {
                        continue;
                    }
                    PlayerUnitData unit = field.GetUnitData(col, row);
                    if (unit != null && unit.Level == 1) //I
                    {
                        Matcher.GetMatchesForCell(col, row, field, matches, 2, true, true); //II
                        if (matches.Count >= 2)
                        {
                            // Pair in one row: every row one above or below it is recorded for the
                            // color. Example: a pair in row 2 adds rows 1 and 3 when the field has
                            // at least four rows.
                            if (matches[1].row == matches[0].row) //III
                            {
                                for (int i = 0; i < field.Rows; i++) //IV
                                {
                                    if (Mathf.Abs(matches[0].row - i) == 1 && !adjacentRows[unit.color].Contains(i))
                                    {
                                        adjacentRows[unit.color].Add(i);
                                    }
                                }
                            }
                            else //V
                            {
                                // Pair rows two apart: the literal row 1 is recorded, which is the
                                // row between them when the pair sits in rows 0 and 2.
                                if (Mathf.Abs(matches[1].row - matches[0].row) == 2) //VI
                                {
                                    if (!adjacentRows[unit.color].Contains(1))
                                    {
                                        adjacentRows[unit.color].Add(1);
                                    }
                                }
                                else //IV
                                {
                                    // Otherwise the first row holding neither pair cell is
                                    // recorded and the scan stops there.
                                    for (int i = 0; i < field.Rows; i++) //VII
                                    {
                                        if (i != matches[0].row && i != matches[1].row)
                                        {
                                            if (!adjacentRows[unit.color].Contains(i))
                                            {
                                                adjacentRows[unit.color].Add(i);
                                            }
                                            break;
                                        }
                                    }
                                }
                            }

                            // A pair adds to colorsCount only if none of its cells is already in
                            // allMatches, so overlapping pairs from one run count once. The Level
                            // test repeats the level-1 check made before Matcher was called.
                            bool alreadyInAllMatches = false; //X
                            for (int i = 0; i < matches.Count; i++)
                            {
                                CellIndex index = matches[i];
                                if (allMatches.Contains(index) || (field.GetUnitData(col, row).Level != 1))
                                {
                                    alreadyInAllMatches = true;
                                    break;
                                }
                            }
                            if (!alreadyInAllMatches) //XI
                            {
                                allMatches.AddRange(matches);
                                colorsCount[unit.color]++;
                            }
                        }
                    }
                }
            }
            // Ascending by pair count; the fill methods below walk colorsOrder from the end (most
            // pairs) or from the start (fewest).
            System.Array.Sort(colorsOrder, delegate (PlayerUnitData.Color item1, PlayerUnitData.Color item2)
                                                        {                                                            
                                                            return colorsCount[item1].CompareTo(colorsCount[item2]);
                                                        });
            for (int i = 0; i < cellsToFill.Length; i++)
            {                            
                bool guaranteedMatchingCreated = false;
                // Only for player levels up to MAX_AUTOMATCHING_LEVEL, and then on a coin flip
                // (Random.Range(0, 2) returns 0 or 1), does a cell first try for an immediate
                // match.
                if (PlayerParams.AvailableLevelNum <= MAX_AUTOMATCHING_LEVEL && UnityEngine.Random.Range(0, 2) == 1)
				{
					guaranteedMatchingCreated = TryFillWithGuaranteedMatching(field, cellsToFill[i], matches);
				}
                if (!guaranteedMatchingCreated)
                {
                    // Difficulty roll: a uniform 0 to 100 value below the table's probability
                    // picks a one-move match color. Example: probability 30 with a roll of 12.5
                    // calls FillCellMatchingWithOneMove; a roll of 64 calls
                    // FillCellNoMatchingWithOneMove.
                    float percent = UnityEngine.Random.Range(0.0f, 100.0f);
                    float levelMatchingProbability = currentDifficultyTable.GetOneMoveMatchingProbability(progressCalculator.GetLevelProgress(), progressCalculator.GetMovesLeftPercent());
                    if (percent < levelMatchingProbability)
                    {                        
                        FillCellMatchingWithOneMove(field, cellsToFill[i], matches);
                    }
                    else
                    {
                        FillCellNoMatchingWithOneMove(field, cellsToFill[i], matches);
                    }
                }
            }            
        }

        /// <summary>
        /// Tries each color from most to fewest counted pairs and returns true, leaving that color
        /// in the cell, as soon as Matcher reports exactly MIN_MATCHING cells. On false the cell
        /// keeps whatever color the last step left, and FillEmptyCells then replaces that unit
        /// through one of the two other fill methods.
        /// </summary>
        private bool TryFillWithGuaranteedMatching(PlayerField field, CellIndex cellToFill, List<CellIndex> matches)
        {
            PlayerUnitData.Color currentColor = colorsOrder[colorsOrder.Length - 1];
            PlayerUnitData unit = new PlayerUnitData(currentColor);
            field.SetUnitData(cellToFill.col, cellToFill.row, unit);
            for (int i = colorsOrder.Length - 1; i >= 0; i--)
            {
                PlayerUnitData.Color previousColor = unit.color;
                currentColor = colorsOrder[i];
                unit.color = currentColor;                    
                // Exactly MIN_MATCHING reported cells is taken as an immediate match.
                Matcher.GetMatchesForCell(cellToFill.col, cellToFill.row, field, matches, PlayerField.MIN_MATCHING, true, false);
                if (matches.Count == PlayerField.MIN_MATCHING)
                {
                    return true;
                }
                else
                {
                    // With one reported cell the previous color is restored, otherwise the current
                    // one stays; the next step overwrites the color anyway, so this only decides
                    // what remains after the last step.
                    if (matches.Count == 1)
                    {
                        unit.color = previousColor;
                    }
                    else
                    {
                        unit.color = currentColor;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Looks for a color that does not match at once yet leaves a match one move away. A first
        /// pass walks colorsOrder from most pairs down: a color whose adjacentRows contain this
        /// cell's row is kept at once on a normal level, and on a night level only if nearby cells
        /// lack MATCHING_BLOCKER. If none is kept, a second pass from fewest pairs up looks for a
        /// same-color level-1 unit in another row. bestValue is the fallback restored whenever a
        /// candidate would match immediately.
        /// </summary>
        private void FillCellMatchingWithOneMove(PlayerField field, CellIndex cellToFill, List<CellIndex> matches)
        {
            PlayerUnitData.Color currentColor = PlayerUnitData.Color.NONE;
            // The cell is occupied by a NONE unit first so Matcher sees it, and this same object's
            // color is then varied in place.
            PlayerUnitData unit = new PlayerUnitData(currentColor);
            field.SetUnitData(cellToFill.col, cellToFill.row, unit);
            // Starts as the most-counted color and is replaced by any candidate Matcher reports
            // exactly two cells for.
            PlayerUnitData.Color bestValue = colorsOrder[colorsOrder.Length - 1];
            for (int i = colorsOrder.Length - 1; i >= 0; i--)
            {
                currentColor = colorsOrder[i];
                unit.color = currentColor;
                Matcher.GetMatchesForCell(cellToFill.col, cellToFill.row, field, matches, PlayerField.MIN_MATCHING, true, true);
                // The candidate does not complete a match at once (fewer than three reported
                // cells).
                if (matches.Count < 3) //VII
                {  
                    if (adjacentRows[currentColor].Exists((int item) => item == cellToFill.row)) //VI и IИ
                    {
                        if (!levelConfig.nightLevel)
                        {
                            return; //V
                        }
                        else
                        {
                            int c = 0;
                            // Because adjacentRows never holds a row twice, the FindIndex from c +
                            // 1 returns -1, so this loop runs at most once, and the row read below
                            // equals cellToFill.row.
                            c = adjacentRows[currentColor].FindIndex(c, (int item) => item == cellToFill.row);
                            while (c >= 0)
                            {
                                // Night level: the candidate is accepted when an adjacent row has
                                // enough cells without MATCHING_BLOCKER around the reported cells:
                                // two around a single cell, or one around either of two.
                                if (matches.Count == 1) //VIII
                                {
                                    if (EnoughAdjacementCellsWithoutNightBlockers(field, matches[0], 2))
                                    {
                                        return; //VII
                                    }
                                }
                                else if (matches.Count == 2) //IX
                                {
                                    if (EnoughAdjacementCellsWithoutNightBlockers(field, matches[0], 1))
                                    {
                                        return; //VIII
                                    }
                                    if (EnoughAdjacementCellsWithoutNightBlockers(field, matches[1], 1))
                                    {
                                        return; //VIII
                                    }
                                }

                                int row = adjacentRows[currentColor][c];
                                if (matches.Count == 1) //X
                                {
                                    for (int col = 0; col < field.Cols; col++) //XI
                                    {
                                        Matcher.GetMatchesForCell(cellToFill.col, cellToFill.row, field, matches, PlayerField.MIN_MATCHING - 1, true, false);
                                        if (matches.Count == 2) //XII
                                        {
                                            if (row != matches[0].row && row != matches[1].row) //XIII
                                            {
                                                if (EnoughAdjacementCellsWithoutNightBlockers(field, matches[0], 1)) //XVIII
                                                {
                                                    return; //XVI
                                                }
                                                if (EnoughAdjacementCellsWithoutNightBlockers(field, matches[1], 1)) //XIX
                                                {
                                                    return; //XVI
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (matches.Count == 2) //XXI
                                {
                                    for (int col = 0; col < field.Cols; col++)  //XXII
                                    {
                                        // Searches the recorded row for another level-1 unit of
                                        // this color with MIN_MATCHING - 1 unblocked neighbours in
                                        // an adjacent row.
                                        PlayerUnitData colorTester = field.GetUnitData(col, row);
                                        if (colorTester != null && colorTester.Level == 1 && colorTester.color == unit.color)
                                        {
                                            if (EnoughAdjacementCellsWithoutNightBlockers(field, new CellIndex(col, row), PlayerField.MIN_MATCHING - 1)) //XXIII
                                            {
                                                return; //XVI
                                            }
                                        }
                                    }
                                }
                                c++;
                                c = adjacentRows[currentColor].FindIndex(c, (int item) => item == cellToFill.row);
                            }
                        }
                    }
                    // A candidate with exactly two reported cells becomes the fallback even when
                    // the night checks above failed.
                    if (matches.Count == 2) //XXVI
                    {
                        bestValue = colorsOrder[i];
                    }
                }
                else //VII
                {
                    // The candidate would match at once, so the cell reverts to the current
                    // fallback.
                    unit.color = bestValue;
                }
            }

            // Second pass, fewest pairs first, with different Matcher flags. A color reported with
            // two cells is accepted when another row holds a level-1 unit of that color, subject
            // on night levels to the adjacency checks. If no color returns, the cell ends with the
            // last color these fallback rules assigned.
            for (int i = 0; i < colorsOrder.Length; i++)
            {
                currentColor = colorsOrder[i];
                unit.color = currentColor;
                Matcher.GetMatchesForCell(cellToFill.col, cellToFill.row, field, matches, PlayerField.MIN_MATCHING, false, true);
                if (matches.Count == 2)
                {
                    for (int row = 0; row < field.Rows; row++)
                    {
                        if (row == matches[0].row || row == matches[1].row)
                        {
                            continue;
                        }
                        for (int col = 0; col < field.Cols; col++)
                        {
                            PlayerUnitData colorTester = field.GetUnitData(col, row);
                            if (colorTester != null && colorTester.Level == 1 && colorTester.color == unit.color)
                            {
                                // On a normal level any such unit is enough.
                                if (!levelConfig.nightLevel)
                                {
                                    return;
                                }
                                if (EnoughAdjacementCellsWithoutNightBlockers(field, matches[0], 1))
                                {
                                    return;
                                }
                                // For a same-row pair the second pair cell and the filled cell
                                // itself are also checked, the latter needing two free neighbours.
                                if (matches[0].row == matches[1].row)
                                {
                                    if (EnoughAdjacementCellsWithoutNightBlockers(field, matches[1], 1))
                                    {
                                        return;
                                    }
                                    if (EnoughAdjacementCellsWithoutNightBlockers(field, cellToFill, 2))
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                        // Runs after each row that produced no return, so later rows are tested
                        // against bestValue's color.
                        unit.color = bestValue;
                    }
                    // Whatever color the cell now holds becomes the fallback.
                    bestValue = unit.color;
                }
                else if (matches.Count >= PlayerField.MIN_MATCHING)
                {
                    // Immediate match: revert to the fallback.
                    unit.color = bestValue;
                }
                else
                {
                    // Any other count below MIN_MATCHING: this color becomes the fallback.
                    bestValue = unit.color;
                }
            }
        }

        /// <summary>
        /// Returns true when a single row directly above or below cell has, among columns cell.col
        /// - 1 to cell.col + 1 that lie inside the field, howMuchCellsNeeded cells whose effect is
        /// not MATCHING_BLOCKER; the count restarts for each row. Example: cell (2, 1) needing 2,
        /// with (1, 0) blocked and (2, 0) and (3, 0) free, returns true in row 0. Since the count
        /// rises by one per cell and is compared for equality, a need of 0 or above 3 always gives
        /// false.
        /// </summary>
        private bool EnoughAdjacementCellsWithoutNightBlockers(PlayerField field, CellIndex cell, int howMuchCellsNeeded)
        {
            bool result = false;
            int adjacentEmptyCells;
            for (int row = 0; row < field.Rows; row++)
            {
                if (row == cell.row)
                {
                    continue;
                }
                if (Mathf.Abs(row - cell.row) > 1)
                {
                    continue;
                }
                adjacentEmptyCells = 0;

                int col = cell.col - 1;
                if (col >= 0)
                {
                    if (field.GetCellEffect(col, row) != CellType.MATCHING_BLOCKER)
                    {
                        adjacentEmptyCells++;
                        if (adjacentEmptyCells == howMuchCellsNeeded)
                        {
                            result = true;
                            break;
                        }
                    }
                }
                col = cell.col;
                if (field.GetCellEffect(col, row) != CellType.MATCHING_BLOCKER)
                {
                    adjacentEmptyCells++;
                    if (adjacentEmptyCells == howMuchCellsNeeded)
                    {
                        result = true;
                        break;
                    }
                }
                col = cell.col + 1;
                if (col < field.Cols)
                {
                    if (field.GetCellEffect(col, row) != CellType.MATCHING_BLOCKER)
                    {
                        adjacentEmptyCells++;
                        if (adjacentEmptyCells == howMuchCellsNeeded)
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Looks for a color that neither matches at once nor can be matched with one move, walking
        /// colorsOrder from fewest pairs. A color whose adjacentRows contain this row, or that
        /// matches at once, reverts the cell to bestValue. Otherwise trial swaps test for a
        /// one-move match, and the first color without one is kept by returning. lastOneRowVariant
        /// marks that the fallback itself matched at once, so the next adjacent-row candidate
        /// replaces it.
        /// </summary>
        private void FillCellNoMatchingWithOneMove(PlayerField field, CellIndex cellToFill, List<CellIndex> matches)
        {
            PlayerUnitData.Color currentColor = PlayerUnitData.Color.NONE;
            PlayerUnitData unit = new PlayerUnitData(currentColor);
            field.SetUnitData(cellToFill.col, cellToFill.row, unit);
            PlayerUnitData.Color bestValue = colorsOrder[0];
            bool lastOneRowVariant = false;
            for (int i = 0; i < colorsOrder.Length; i++)
            {
                currentColor = colorsOrder[i];
                unit.color = currentColor;
                Matcher.GetMatchesForCell(cellToFill.col, cellToFill.row, field, matches, PlayerField.MIN_MATCHING, true, false);
                if (matches.Count < 2)
                {
                    if (adjacentRows[currentColor].Exists(item => item == cellToFill.row))
                    {
                        if (lastOneRowVariant)
                        {
                            bestValue = currentColor;
                            lastOneRowVariant = false;
                        }
                        unit.color = bestValue;
                    }
                    else
                    {
                        bool noMatchingSolution = true;
                        // Trial swap: the candidate moves to another row of this column and the
                        // displaced unit to this cell, Matcher tests the moved candidate, and both
                        // are put back before any break, so the board is unchanged afterwards.
                        for (int row = 0; row < field.Rows; row++) //XXVIII
                        {
                            if (row != cellToFill.row) //XXIX
                            {
                                PlayerUnitData replacingUnit = field.GetUnitData(cellToFill.col, row);
                                field.SetUnitData(cellToFill.col, row, unit);
                                field.SetUnitData(cellToFill.col, cellToFill.row, replacingUnit);
                                Matcher.GetMatchesForCell(cellToFill.col, row, field, matches, PlayerField.MIN_MATCHING, false, false);
                                
                                if (matches.Count == PlayerField.MIN_MATCHING) //XXXII
                                {
                                    noMatchingSolution = false;
                                }
                                field.SetUnitData(cellToFill.col, row, replacingUnit);
                                field.SetUnitData(cellToFill.col, cellToFill.row, unit);
                                if (!noMatchingSolution) //XXXVI
                                {
                                    break; //XXXVII
                                }
                                else if (matches.Count == 2 && cellToFill.col + 2 < field.Cols - 1) //XXXIV
                                {
                                    PlayerUnitData colorTester = field.GetUnitData(cellToFill.col + 2, cellToFill.row);                                    
                                    if (colorTester != null && colorTester.color == unit.color && colorTester.Level == 1)
                                    {
                                        noMatchingSolution = false;
                                        break;
                                    }
                                }
                            }
                        }
                        // No one-move match was found for this color, so it stays in the cell.
                        if (noMatchingSolution)
                        {
                            return; //XXXVIII
                        }
                        else //XLII
                        {
                            unit.color = bestValue;
                        }
                    }
                }
                else if (matches.Count < PlayerField.MIN_MATCHING)
                {
                    // Two to MIN_MATCHING - 1 reported cells: if no other row holds a level-1 unit
                    // of this color, the color becomes the fallback.
                    bool noMatchingSolution = true;
                    for (int row = 0; row < field.Rows; row++) //XXVIII
                    {
                        if (row != matches[0].row && row != matches[1].row)
                        {
                            for (int col = 0; col < field.Cols; col++)
                            {
                                PlayerUnitData colorTester = field.GetUnitData(col, row);
                                if (colorTester != null && colorTester.color == unit.color && colorTester.Level == 1)
                                {
                                    noMatchingSolution = false;
                                    break;
                                }
                            }
                        }
                    }
                    if (noMatchingSolution)
                    {
                        bestValue = currentColor;
                    }
                }
                else
                {
                    // Immediate match: revert to the fallback, flagging the case where the
                    // fallback is this very color.
                    if (currentColor == bestValue)
                    {
                        lastOneRowVariant = true;
                    }
                    unit.color = bestValue;
                }                
            }
        }
    }


    /// <summary>
    /// Fills only cells that are still null with random colors forming no MIN_MATCHING run, then
    /// applies the current round's cell effects; it does not Reset, place config units or set the
    /// night flag. With no boss-floor branch, every call reads levelConfig.rounds[roundNumber].
    /// </summary>
    public class PlayerRandomFieldFiller : IPlayerFieldFiller
    {
        private int roundNumber;

        private readonly LevelConfig levelConfig;

        public PlayerRandomFieldFiller(LevelConfig config)
        {
            levelConfig = config;
        }

        public void CreateFieldData(Field<PlayerUnitData> fieldData)
        {
            var matchesCells = new List<CellIndex>();

            for (int col = 0; col < PlayerField.PLAYER_FIELD_COLS; col++)
            {
                for (var row = 0; row < PlayerField.PLAYER_FIELD_ROWS; row++)
                {
                    if (fieldData.GetUnitData(col, row) == null)
                    {
                        // New units use the single-argument PlayerUnitData constructor, so no
                        // level is taken from the config.
                        var color = (PlayerUnitData.Color) UnityEngine.Random.Range(1, Enum.GetValues(typeof(PlayerUnitData.Color)).Length);
                        var unit = new PlayerUnitData(color);
                        fieldData.SetUnitData(col, row, unit);
                        Matcher.GetMatchesForCell(col, row, fieldData, matchesCells);
                        while (matchesCells.Count >= PlayerField.MIN_MATCHING)
                        {
                            matchesCells.Clear();
                            if (unit.color == PlayerUnitData.Color.PURPLE)
                            {
                                unit.color = PlayerUnitData.Color.BLUE;
                            }
                            else
                            {
                                unit.color = unit.color + 1;
                            }
                            Matcher.GetMatchesForCell(col, row, fieldData, matchesCells);
                        }
                        matchesCells.Clear();
                    }

                    var cell = levelConfig.rounds[roundNumber].playerCells[col][row];
                    for (int i = 0; i < cell.cellEffects.Count; i++)
                    {
                        fieldData.SetCellEffect(cell.col, cell.row, cell.cellEffects[i]);
                    }
                }
            }

            roundNumber++;
        }

        /// <summary>
        /// Leaves the given cells untouched.
        /// </summary>
        public void FillEmptyCells(PlayerField field, CellIndex[] cellsToFill)
        {
        }

        public LevelConfig.RandomType RandomType
        {
            get
            {
                return levelConfig.randomType;
            }
        }
    }
}
