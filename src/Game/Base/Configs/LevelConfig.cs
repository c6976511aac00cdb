/*
 * Level data read from XML: rounds of player-field layout, an enemy field of unit and cell-type
 * entries, star score thresholds and level flags. XmlInclude lists the UnitData subclasses
 * XmlSerializer may find in enemy cells, and a subclass missing from that list fails to serialize.
 * The counting helpers use LINQ to walk enemyField row by row, or each round's 8x3 player grid.
 * LevelData keeps the level chosen for play, with its startup boosters, in a static slot set by
 * SetCurrent.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml.Serialization;
using Game.Base.Boosters;
using Game.Base.Boosters.Startup;
using Game.Base.Confgis;
using Game.Base.Units;

namespace Game.Base.Configs
{
    [XmlInclude(typeof(WallUnitData))]
    [XmlInclude(typeof(SimpleEnemyUnitData))]
    [XmlInclude(typeof(MightyUnitData))]
    [XmlInclude(typeof(UndeadUnitData))]
    [XmlInclude(typeof(NecromancerUnitData))]
    [XmlInclude(typeof(ColorWallUnitData))]
    [XmlInclude(typeof(WizardUnitData))]
    [XmlInclude(typeof(SkeletonBossUnitData))]
    [XmlInclude(typeof(OgreBossUnitData))]
    [XmlInclude(typeof(OrcBossUnitData))]
    public class LevelConfig : Config
    {

        public enum RandomType
        {
            DEFAULT                 = 0,
            RANDOM_LEVEL_EASIER     = 1,
            RANDOM_LEVEL_HARDER     = 2,
            EVERYTHING              = 3
        }
        public List<RoundParams> rounds;
        /// <summary>
        /// Each array element is one enemy row (GetStrengthOnRow indexes it by row number) holding
        /// that row's cells; if the array is null, the counting helpers throw.
        /// </summary>
        public List<EnemyCell>[] enemyField;

        public int scoresForOneStar;
        public int scoresForTwoStars;
        public int scoresForThreeStars;

        public bool nightLevel;
        public bool bossLevel;

        public const string CONFIG_PATH = "Resources/Configs/Levels";
        public LOCATION_TYPE locationType;
        public RandomType randomType;
        public float randomMultiplayer;

        /// <summary>
        /// Counts cells whose unitData is T or a subclass of T, so T = UnitData counts every
        /// occupied cell; null unitData never matches.
        /// </summary>
        public int GetUnitsCount<T>() where T : UnitData
        {
            int unitsCount = 0;
            foreach (var cellRow in enemyField)
            {
                unitsCount += cellRow.Count(item => item.unitData is T);
            }

            return unitsCount;
        }

        public int GetBossesCount()
        {
            int bossCount = 0;
            foreach (var cellRow in enemyField)
            {
                // Matches any unit data that implements IBossData, whatever its concrete type.
                bossCount += cellRow.Count(item => item.unitData is IBossData);
            }

            return bossCount;
        }

        public int GetColorOgresUnitsCount()
        {
            int colorOgreCount = 0;
            foreach (var cellRow in enemyField)
            {
                // Counts only MightyUnitData cells whose color is not NONE; uncolored mighty units
                // and other unit types are skipped.
                colorOgreCount += cellRow.Count(item =>
                {
                    MightyUnitData c = item.unitData as MightyUnitData;
                    return c != null && !(c.color == PlayerUnitData.Color.NONE);
                });
            }

            return colorOgreCount;
        }

        public int GetMagicFireNum()
        {
            int magicFireNum = 0;

            foreach (var cellRow in enemyField)
            {
                // Counts cells of any of the five MAGIC_WALL types, whatever unit they hold.
                magicFireNum += cellRow.Count(item => item.cellType == CellType.MAGIC_WALL_BLUE ||
                                                      item.cellType == CellType.MAGIC_WALL_GREEN ||
                                                      item.cellType == CellType.MAGIC_WALL_PURPLE ||
                                                      item.cellType == CellType.MAGIC_WALL_RED ||
                                                      item.cellType == CellType.MAGIC_WALL_YELLOW);
            }

            return magicFireNum;
        }

        /// <summary>
        /// Sums how often cellType appears in each player cell's cellEffects across all rounds,
        /// assuming an 8-column by 3-row grid per round; a cell that lists the effect twice counts
        /// twice. Any exception, such as a smaller grid or the null cellEffects of a default
        /// PlayerCell, is logged and makes the whole result 0.
        /// </summary>
        public int GetNumOfCellTypeOnPlayerField(CellType cellType)
        {
            int num = 0;

            try
            {
                foreach (var roundParam in rounds)
                {
                    for (int col = 0; col < 8; col++)
                    {
                        for (int row = 0; row < 3; row++)
                        {
                            num += roundParam.playerCells[col][row].cellEffects.Count(item => item == cellType);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e);
                return 0;
            }
            return num;
        }

        /// <summary>
        /// Walks the same 8x3 grid per round, counting cells whose unitType is BLOCKER_UNIT; any
        /// error is logged and the result is 0.
        /// </summary>
        public int GetNumOfRocksOnPlayerField()
        {
            int num = 0;

            try
            {
                foreach (var roundParam in rounds)
                {
                    for (int col = 0; col < 8; col++)
                    {
                        for (int row = 0; row < 3; row++)
                        {
                            if (roundParam.playerCells[col][row].unitType == PlayerFieldUnitType.BLOCKER_UNIT)
                                num++;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e);
                return 0;
            }
            return num;
        }

        public int GetStrengthOnRow(int rowNum)
        {
            // Adds the AttackValue of every occupied cell in one enemy row and counts empty cells
            // as 0; for example, units with 3 and 5 plus an empty cell give 8. An out-of-range
            // rowNum throws.
            int returnValue = enemyField[rowNum].Sum(item => item.unitData == null ? 0 : item.unitData.AttackValue);
            return returnValue;
        }
    }

    /// <summary>
    /// One enemy-field slot: the unit in it, or null when empty, and the cell's type.
    /// </summary>
    public struct EnemyCell
    {
        public UnitData unitData;
        public CellType cellType;

        public EnemyCell(UnitData unitData, CellType cellType)
        {
            this.unitData = unitData;
            this.cellType = cellType;
        }
    }

    /// <summary>
    /// One player-field slot. A default(PlayerCell) has initialized false and a null cellEffects
    /// list, while the constructor sets initialized to true and always creates the list.
    /// </summary>
    public struct PlayerCell
    {
        public int col;
        public int row;
        public int unitLevel;
        public int attackAura;
        public List<CellType> cellEffects;   
        public PlayerUnitData.Color unitColor;
        public PlayerFieldUnitType unitType;

        public bool initialized;

        /// <summary>
        /// The cellType argument sets unitType, not an effect. The given effects are copied into a
        /// new list, so later changes to the array do not reach the cell.
        /// </summary>
        public PlayerCell(int col, int row, PlayerFieldUnitType cellType, CellType[] cellEffects = null, PlayerUnitData.Color unitColor = PlayerUnitData.Color.NONE, int unitLevel = 1, int attackAura = 0)
        {
            this.col = col;
            this.row = row;

            this.cellEffects = new List<CellType>();
            if (cellEffects != null)
                this.cellEffects.AddRange(cellEffects);
            
            this.unitColor = unitColor;
            this.unitLevel = unitLevel;
            unitType = cellType;

            initialized = true;
            this.attackAura = attackAura;
        }
    }

    /// <summary>
    /// Holds the level chosen for play and its startup boosters; GetCurrent is null until
    /// SetCurrent runs, and each SetCurrent call replaces it.
    /// </summary>
    public class LevelData
    {
        private static LevelData currentLevelParams;
        private readonly LevelConfig levelConfig;

        private BoosterType[] startupBoosters;

        private LevelData(LevelConfig levelConfig)
        {
            this.levelConfig = levelConfig;
        }

        public static LevelData GetCurrent
        {
            get
            {
                return currentLevelParams;
            }
        }

        public LevelConfig LevelConfig
        {
            get { return levelConfig; }
        }

        public static void SetCurrent(LevelConfig levelConfig, BoosterType[] startupBoosters)
        {
            currentLevelParams = new LevelData(levelConfig);
            currentLevelParams.startupBoosters = startupBoosters;
        }

        /// <summary>
        /// Keeps, in their original order, the startup boosters whose apply time from
        /// StartupBoosterBase.GetApplyTimeByType equals boosterApplyTime. Returns null rather than
        /// an empty array when there are no boosters or none match, so callers must check for null.
        /// </summary>
        public BoosterType[] GetBoostersByApplyTime(STARTUP_BOOSTER_APPLY_TIME boosterApplyTime)
        {
            if (startupBoosters == null)
            {
                return null;
            }

            List<BoosterType> boosters = null;
            for (int i = 0; i < startupBoosters.Length; i++)
            {
                if (StartupBoosterBase.GetApplyTimeByType(startupBoosters[i]) == boosterApplyTime)
                {
                    if (boosters == null)
                    {
                        boosters = new List<BoosterType>();
                    }
                    boosters.Add(startupBoosters[i]);
                }
            }

            if (boosters == null)
            {
                return null;
            }

            return boosters.ToArray();
        }

    }

}
