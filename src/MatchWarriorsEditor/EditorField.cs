/*
 * Lays out one level in the editor scene and turns it back into config data. Each round is a
 * parent GameObject that holds an 8-column by ROWS_COUNT-row grid of player-unit editors. The
 * enemy field is a set of EditorEnemyUnit rows placed to the right. roundGOs, playerUnitsArrays
 * and movesPerRound are indexed by round and must stay in step: AddRound appends to all three and
 * RemoveCurrentRound removes from all three. Initialize creates those lists, so it has to run
 * before the other members; GetRounds and GetEnemyFieldData read the edited state back.
 */
using System.Collections.Generic;
using Game.Base;
using Game.Base.Configs;
using Game.Base.Units;
using AssetsMatchWarriorsEditor.Behaviours;
using Game.Behaviour;
using MatchWarriorsEditor.Behaviours.ScriptableObjects;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MatchWarriorsEditor
{
    public class EditorField : MonoBehaviour
    {
        /// <summary>
        /// Index into the per-round lists, set by Initialize, SelectRound and RemoveCurrentRound;
        /// Moves reads and writes through it.
        /// </summary>
        public int selectedRound;
        public LOCATION_TYPE locationType;
        [SerializeField] private float spacingHorizontal;
        [SerializeField] private float spacingVertical;
        [SerializeField] private EditorPlayerUnit playerUnitEditorPrefab;
        [SerializeField] private EditorEnemyUnit enemyUnitEditorPrefab;

        private LevelConfig levelConfig;
        /// <summary>
        /// One list per enemy row; a cell at index j sits (j + 1) horizontal spacings right of
        /// enemyUnitsPosition.
        /// </summary>
        private List<EditorEnemyUnit>[] enemyUnits;
        private List<GameObject> roundGOs;
        private List<int> movesPerRound;
        /// <summary>
        /// Origin of the enemy field; row r sits (r + 1) vertical spacings below it.
        /// </summary>
        private Vector3 enemyUnitsPosition;

        /// <summary>
        /// One grid per round, indexed [column, row].
        /// </summary>
        private List<EditorPlayerUnit[,]> playerUnitsArrays;

        private const int ROWS_COUNT = 3;

        public int RoundCount
        {
            get { return roundGOs.Count; }
        }

        /// <summary>
        /// Clear runs before the lists are recreated, because it walks the old ones.
        /// </summary>
        public void Initialize(LevelConfig levelConfig)
        {
            Clear();
            roundGOs = new List<GameObject>();
            playerUnitsArrays = new List<EditorPlayerUnit[,]>();
            movesPerRound = new List<int>();

            for (int i = 0; i < levelConfig.rounds.Count; ++i)
            {
                var round = levelConfig.rounds[i];
                AddRound(round);
            }

            int longestRow = levelConfig.enemyField[0].Count;
            for (int i = 1; i < levelConfig.enemyField.Length; ++i)
            {
                if (longestRow < levelConfig.enemyField[i].Count)
                {
                    longestRow = levelConfig.enemyField[i].Count;
                }
            }

            enemyUnits = new List<EditorEnemyUnit>[levelConfig.enemyField.Length];

            Vector3 startPos = transform.position;
            // Eight spacings for the player columns plus two as a gap. Example: with
            // spacingHorizontal 1.5 the origin moves 15 right, and the first enemy cell, stepped
            // once more in the loop, lands at 16.5.
            startPos.x += spacingHorizontal * 8 + spacingHorizontal * 2;

            enemyUnitsPosition = startPos;
            for (int i = 0; i < levelConfig.enemyField.Length; ++i)
            {
                var row = levelConfig.enemyField[i];

                startPos.x = enemyUnitsPosition.x;
                // y is not reset, so each row lands one vertical spacing below the previous one.
                startPos.y -= spacingVertical;

                if (enemyUnits[i] == null)
                {
                    enemyUnits[i] = new List<EditorEnemyUnit>();
                }

                for (int j = 0; j < row.Count; ++j)
                {
                    startPos.x += spacingHorizontal;
                    enemyUnits[i].Add(CreateEnemyUnit());
                    UnitData data = levelConfig.enemyField[i][j].unitData;
                    if (data != null)
                    {
                        // A cell type other than NONE then rebuilds the cell as a magic wall,
                        // which replaces any unit created just before.
                        enemyUnits[i][j].CreateUnit(data);
                    }

                    Game.Base.CellType cellType = levelConfig.enemyField[i][j].cellType;
                    if (cellType != Game.Base.CellType.NONE)
                    {
                        enemyUnits[i][j].SetCellEffect(cellType);
                    }
                    // World position is set first; assigning transform.parent keeps it.
                    enemyUnits[i][j].transform.position = startPos;
                    enemyUnits[i][j].transform.parent = transform;
                }
            }

            // Selecting round 0 also deactivates the other round objects that AddRound left
            // active.
            selectedRound = 0;
            SelectRound(selectedRound);
            locationType = levelConfig.locationType;
        }

        /// <summary>
        /// Column i sits (i + 1) horizontal spacings right of the field and row j sits (j + 1)
        /// vertical spacings below it. round.playerCells must hold at least 8 columns of ROWS_COUNT
        /// cells.
        /// </summary>
        public void AddRound(RoundParams round)
        {
            Vector3 startPos = transform.position;
            var gameObject = new GameObject("round" + (roundGOs.Count + 1));
            roundGOs.Add(gameObject);

            gameObject.transform.position = transform.position;
            gameObject.transform.parent = transform;

            var playerUnits = new EditorPlayerUnit[8, ROWS_COUNT];
            for (int i = 0; i < 8; ++i)
            {
                startPos.x += spacingHorizontal;

                startPos.y = transform.position.y;

                for (int j = 0; j < ROWS_COUNT; ++j)
                {
                    startPos.y -= spacingVertical;

                    PlayerCell playerCell = round.playerCells[i][j];
                    // A cell not marked initialized becomes a default player unit with color NONE
                    // and level 1.
                    if (!playerCell.initialized)
                    {
                        playerCell = new PlayerCell(i, j, PlayerFieldUnitType.PLAYER_UNIT, null, PlayerUnitData.Color.NONE, 1, 0);
                    }
                    EditorPlayerUnit editorPlayerUnit = Instantiate(playerUnitEditorPrefab);
                    editorPlayerUnit.name = "player_unit" + i + "_" + j;
                    // Other unit types keep the bare prefab instance.
                    if (playerCell.unitType == PlayerFieldUnitType.PLAYER_UNIT)
                    {
                        editorPlayerUnit.CreatePlayerUnit(playerCell.cellEffects.ToArray(), playerCell.unitColor, playerCell.unitLevel);
                    }
                    else if (playerCell.unitType == PlayerFieldUnitType.BLOCKER_UNIT)
                    {
                        editorPlayerUnit.CreateBlockerUnit();
                    }

                    editorPlayerUnit.transform.position = startPos;
                    editorPlayerUnit.transform.parent = gameObject.transform;

                    playerUnits[i, j] = editorPlayerUnit;
                }
            }
            // Appended last, so the grid and moves share the index of the round object added
            // above.
            playerUnitsArrays.Add(playerUnits);
            movesPerRound.Add(round.moves);
        }

        public int Moves
        {
            get { return movesPerRound[selectedRound]; }
            set { movesPerRound[selectedRound] = value; }
        }

        /// <summary>
        /// Count is read after the add, so the new cell takes the same (index + 1) offset
        /// Initialize uses: a third cell goes three spacings right.
        /// </summary>
        public void AddToRow(int row)
        {
            EditorEnemyUnit editorEnemyUnit = CreateEnemyUnit();
            editorEnemyUnit.ChangeUnitType(EditorUnitType.SIMPLE);
            enemyUnits[row].Add(editorEnemyUnit);
            editorEnemyUnit.transform.position = new Vector3((enemyUnits[row].Count) * spacingHorizontal, -(row + 1) * spacingVertical, transform.position.z) + enemyUnitsPosition;
            editorEnemyUnit.transform.parent = transform;
        }

        /// <summary>
        /// col and row count from 1, and values under 1 are ignored. The cell goes in at index col
        /// - 1, and the cells from there on are shifted one spacing right. The new cell is then
        /// placed absolutely. Example: col 2, row 1 puts it at index 1 of row 0, two spacings
        /// right. A col more than one past the row's end throws.
        /// </summary>
        public void InsertCell(int col, int row)
        {
            if (col < 1 || row < 1)
            {
                return;
            }

            col--;
            row--;
            EditorEnemyUnit editorEnemyUnit = CreateEnemyUnit();
            editorEnemyUnit.ChangeUnitType(EditorUnitType.SIMPLE);
            enemyUnits[row].Insert(col, editorEnemyUnit);
            for (int i = col; i < enemyUnits[row].Count; ++i)
            {
                enemyUnits[row][i].transform.Translate(spacingHorizontal, 0, 0);
            }

            editorEnemyUnit.transform.position = new Vector3((col + 1) * spacingHorizontal, -(row + 1) * spacingVertical, transform.position.z) + enemyUnitsPosition;
            editorEnemyUnit.transform.parent = transform;
        }

        /// <summary>
        /// No bounds check: an out-of-range index deactivates every round and is still stored.
        /// </summary>
        public void SelectRound(int round)
        {
            for (int i = 0; i < roundGOs.Count; ++i)
            {
                if (i == round)
                {
                    roundGOs[i].SetActive(true);
                }
                else
                {
                    roundGOs[i].SetActive(false);
                }
            }
            selectedRound = round;
        }

        /// <summary>
        /// Never removes the last round. Falls back to round 0, and the remaining objects keep
        /// their original names.
        /// </summary>
        public void RemoveCurrentRound()
        {
            if (roundGOs.Count > 1)
            {
                var gameObject = roundGOs[selectedRound];
                roundGOs.RemoveAt(selectedRound);
                playerUnitsArrays.RemoveAt(selectedRound);
                DestroyImmediate(gameObject);
                movesPerRound.RemoveAt(selectedRound);
                selectedRound = 0;
                SelectRound(selectedRound);
            }
        }

        /// <summary>
        /// Only the first row that contains the unit is changed; a unit in no row is ignored.
        /// </summary>
        public void RemoveEnemyUnit(EditorEnemyUnit editorEnemyUnit)
        {
            for (int i = 0; i < enemyUnits.Length; ++i)
            {
                var row = enemyUnits[i];
                int index = row.IndexOf(editorEnemyUnit);
                if (index >= 0)
                {
                    //if deleted cell is the last cell in the row, do nothing
                    if (row.Count > 1)
                    {
                        DestroyImmediate(row[index].gameObject);
                        row.RemoveAt(index);
                        //update positions of the remaining cells
                        var newPos = enemyUnitsPosition;
                        // Repacks so index j sits (j + 1) spacings right, which closes the gap; y
                        // stays as it was.
                        newPos.x += spacingHorizontal;
                        for (int j = 0; j < row.Count; j++)
                        {
                            var pos = row[j].transform.position;
                            pos.x = newPos.x;
                            newPos.x += spacingHorizontal;
                            row[j].transform.position = pos;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Checks every round, not only the selected one, and stops at the first unit with
        /// matchingBlocker set.
        /// </summary>
        public bool NightField()
        {
            for (int round = 0; round < roundGOs.Count; ++round)
            {
                var grid = playerUnitsArrays[round];
                for (int i = 0; i < 8; ++i)
                {
                    for (int j = 0; j < ROWS_COUNT; ++j)
                    {
                        var unit = grid[i, j];
                        if (unit.matchingBlocker)
                        {
                            return true;

                        }
                    }
                   
                }
            }
            return false;
        }

        /// <summary>
        /// True when any enemy cell's container data implements IBossData.
        /// </summary>
        public bool BossLevel()
        {
            for (int i = 0; i < enemyUnits.Length; ++i)
            {
                
                for (int j = 0; j < enemyUnits[i].Count; ++j)
                {
                    if (enemyUnits[i][j].scriptableContainer.ContainerUnitData is IBossData)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each RoundParams is rebuilt from the live editor objects in list order, and the last
        /// PlayerCell argument is written as 0, as in AddRound's defaults.
        /// </summary>
        public List<RoundParams> GetRounds()
        {
            var list = new List<RoundParams>();
            for (int round = 0; round < roundGOs.Count; ++round)
            {
                var roundParams = new RoundParams();
                roundParams.moves = movesPerRound[round];
                roundParams.playerCells = new PlayerCell[8][];

                var grid = playerUnitsArrays[round];
                for (int i = 0; i < 8; ++i)
                {
                    roundParams.playerCells[i] = new PlayerCell[ROWS_COUNT];
                    for (int j = 0; j < ROWS_COUNT; ++j)
                    {
                        var unit = grid[i, j];
                        PlayerCell unitParams = new PlayerCell(i, j, unit.unitType, unit.GetCellEffects(), unit.unitColor, unit.level, 0);
                        roundParams.playerCells[i][j] = unitParams;
                    }
                }
                list.Add(roundParams);
            }
            return list;
        }

        public List<EnemyCell>[] GetEnemyFieldData()
        {
            // Always 3 slots: more enemy rows throw, and fewer leave trailing slots null.
            var ret = new List<EnemyCell>[3];
            for (int i = 0; i < enemyUnits.Length; ++i)
            {
                var row = enemyUnits[i];
                ret[i] = new List<EnemyCell>();
                for (int j = 0; j < row.Count; ++j)
                {
                    var cell = new EnemyCell(row[j].GetUnitData(), row[j].GetCellEffect());
                    ret[i].Add(cell);
                }
            }

            return ret;
        }

        /// <summary>
        /// Only instantiates and names the prefab; callers set its type, position and parent.
        /// </summary>
        private EditorEnemyUnit CreateEnemyUnit()
        {
            var ret = Instantiate(enemyUnitEditorPrefab);
            ret.name = EditorUnitType.SIMPLE.ToString();
            return ret;
        }

        /// <summary>
        /// Player units go with their round objects as children. The null check uses Unity's
        /// overloaded null, which is also true for destroyed objects.
        /// </summary>
        private void Clear()
        {
            if (enemyUnits != null)
            {
                for (int i = 0; i < enemyUnits.Length; ++i)
                {
                    for (int j = 0; j < enemyUnits[i].Count; ++j)
                    {
                        if (enemyUnits[i][j] != null)
                        {
                            DestroyImmediate(enemyUnits[i][j].gameObject);
                        }
                    }
                    enemyUnits[i].Clear();
                }
            }

            if (roundGOs != null)
            {
                for (int i = 0; i < roundGOs.Count; ++i)
                {
                    DestroyImmediate(roundGOs[i]);
                }
            }
        }
    }
}
