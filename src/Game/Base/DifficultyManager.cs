/*
 * Chooses an easy, normal or hard difficulty config for a level from the player's stored try
 * counts. A single shared instance loads the global thresholds and the per-level expected tries
 * once. IncrementTriesNum adds to the stored count for the newest available level.
 * GetCurrentDifficultySettings compares actual against expected tries over up to ten earlier
 * levels. It then eases the result when the current level's own tries pass the reset thresholds,
 * and returns the matching config. Its totals stay in fields, so Difference reports the latest
 * call.
 */
using Game.Base;
using Game.Base.Configs;
using UnityEngine;

namespace Game.Base
{
    public class DifficultyManager
    {
        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        private static DifficultyManager instance;

        private GlobalDynamicDifficultySettingsConfig globalDifficultySettings;
        private LevelsNumOfTriesValuesConfig numOfTriesSettings;

        private Difficulty currentDifficulty;

        /// <summary>
        /// Both totals are set by GetCurrentDifficultySettings and stay zero until it runs.
        /// </summary>
        private int expectedTriesNum;
        private int actualTriesNum;

        public DifficultyManager()
        {
            globalDifficultySettings = ConfigLoader.GetDynamicDifficultyConfig();
            numOfTriesSettings = ConfigLoader.GetNumOfTriesConfig();
        }

        /// <summary>
        /// Positive means more tries than expected: actual 14 against expected 10 gives 4.
        /// </summary>
        public int Difference { get { return actualTriesNum - expectedTriesNum; } }

        public static DifficultyManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DifficultyManager();
                }

                return instance;
            }
        }

        public Difficulty CurrentDifficulty
        {
            get { return currentDifficulty; }
        }

        /// <summary>
        /// Any level other than the newest available one logs an error and changes nothing.
        /// </summary>
        public void IncrementTriesNum(int levelNum)
        {
            if (levelNum != PlayerParams.AvailableLevelNum)
            {
                Debug.LogError("LevelNum not equal to last level");
                return;
            }

            int currNum = PlayerParams.GetTriesNum(levelNum) + 1;

            // The stored count stops growing once one more try would pass maxTriesNum.
            if (currNum <= globalDifficultySettings.maxTriesNum)
            {
                PlayerParams.SetTriesNum(levelNum, currNum);
            }
        }

        public DynamicDifficultyConfig GetCurrentDifficultySettings(int levelNum)
        {
            GetTriesNumsForPreviousLevels(out expectedTriesNum, out actualTriesNum, levelNum);

            // With normalHardSwitchCofficent 0 and easyNormalSwichCoefficient 5, a difference of
            // -2 gives HARD, 3 gives NORMAL, and 5 or more gives EASY.
            int triesNumDif = actualTriesNum - expectedTriesNum;
            if (triesNumDif <= globalDifficultySettings.normalHardSwitchCofficent)
            {
                currentDifficulty = Difficulty.HARD;
            }
            else if (triesNumDif > globalDifficultySettings.normalHardSwitchCofficent && triesNumDif < globalDifficultySettings.easyNormalSwichCoefficient)
            {
                currentDifficulty = Difficulty.NORMAL;
            }
            else
            {
                currentDifficulty = Difficulty.EASY;
            }

            // Tries on this level override the history: at secondDifficultyResetParam or more the
            // result is EASY, and at firstDifficultyResetParam or more HARD drops to NORMAL while
            // anything else becomes EASY.
            int currentTries = PlayerParams.GetTriesNum(levelNum);
            if (currentTries >= globalDifficultySettings.secondDifficultyResetParam)
            {
                currentDifficulty = Difficulty.EASY;
            }
            else if (currentTries >= globalDifficultySettings.firstDifficultyResetParam)
            {
                if (currentDifficulty == Difficulty.HARD)
                {
                    currentDifficulty = Difficulty.NORMAL;
                }
                else
                {
                    currentDifficulty = Difficulty.EASY;
                }
            }

            switch (currentDifficulty)
            {
                case Difficulty.EASY:
                    return ConfigLoader.GetEasyDifficultyConfig();
                case Difficulty.NORMAL:
                    return ConfigLoader.GetNormalDifficultyConfig();
                case Difficulty.HARD:
                    return ConfigLoader.GetHardDifficultyConfig();

                // None of the three enum values reaches this case.
                default:
                    return ConfigLoader.GetNormalDifficultyConfig();
            }
        }

        private void GetTriesNumsForPreviousLevels(out int expectedTriesNum, out int actualTriesNum, int currentLevelNum)
        {
            expectedTriesNum = 0;
            actualTriesNum = 0;
            // Walks back from the previous level over at most ten levels and stops at level 1.
            // Level 15 reads levels 14 down to 5, and level 1 leaves both totals at zero.
            for (int i = currentLevelNum - 1; i >= currentLevelNum - 10 && i > 0; i--)
            {
                actualTriesNum += PlayerParams.GetTriesNum(i);
                // values starts at index zero while level numbers start at 1, hence i - 1.
                expectedTriesNum += numOfTriesSettings.values[i - 1];
            }
        }

        public enum Difficulty
        {
            EASY,
            NORMAL,
            HARD
        }
    }
}
