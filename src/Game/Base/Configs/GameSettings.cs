/*
 * Inspector-edited values for scoring, coins, energy restore and update checks; GameSettingsConfig
 * carries the same fields for XML loading. Fields with initializers start at those values on a new
 * asset.
 */
using UnityEngine;

namespace Game.Base.Configs
{
    public class GameSettings : ScriptableObject
    {
        public int scoresPerSurvivedUnitLevelOne;
        public int scoresPerSurvivedUnitLevelTwo;
        public int scoresPerSurvivedUnitLevelThree;
        public int scoresForMatchingLevelOne;
        public int scoresForMatchingLevelTwo;
        public int scoresForMatchingLevelThree;
        public int scoresForUnusedWave;
        public int minutesForEnergieRestore = 30;
        public int scoresForUnusedMove = 100;
        public int facebookReward = 150;
        public int coinsForLevelComplete = 30;
        public int coinsForLevelStar = 5;
        public int updateCheckIntervalInHours = 2;
    }
}
