/*
 * XML-loaded mirror of GameSettings, read from persistent data by
 * ConfigLoader.GetGameSettingsConfig. An element missing from the XML leaves its field at the
 * initializer (for example, 30 minutes for energy restore) or at 0.
 */
using Game.Base.Configs;

namespace Game.Base.Configs
{
    public class GameSettingsConfig : Config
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
