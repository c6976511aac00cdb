namespace Game.Base
{
    /// <summary>
    /// Versions of the configs in place under persistentDataPath, one per update check type. 0 is
    /// the version shipped with the game; UpdateManager raises one when a newer version is taken.
    /// </summary>
    public class ConfigVersions
    {
        public int gameConfigs;
        public int locationForest;
        public int locationVillage;
        public int locationHills;
    }
}
