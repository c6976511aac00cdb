namespace Game.Base.Configs {
    /// <summary>
    /// Asset form of LevelsNumOfTriesValuesConfig holding a plain array of tries values.
    /// </summary>
    public class LevelsNumOfTriesValues : UnityEngine.ScriptableObject
    {
        public int[] values;
    }
}
