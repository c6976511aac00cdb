namespace Game.Base.Configs {
    /// <summary>
    /// XML-loaded array of tries values, read by ConfigLoader.GetNumOfTriesConfig.
    /// </summary>
    public class LevelsNumOfTriesValuesConfig : Config
    {
        public int[] values;
    }
}
