/*
 * XML-loaded mirror of GlobalDynamicDifficultySettings, read from persistent data by
 * ConfigLoader.GetDynamicDifficultyConfig.
 */
namespace Game.Base.Configs {

    public class GlobalDynamicDifficultySettingsConfig : Config
    {
        public float colorUnitsPowerMultiplyer;
        public int firstDifficultyResetParam;
        public int secondDifficultyResetParam;
        public int maxTriesNum;
        public float easyNormalSwichCoefficient;
        public float normalHardSwitchCofficent;
    }
}
