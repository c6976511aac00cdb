/*
 * Turns XML config data into typed objects, read either from Unity Resources (bundled level
 * configs) or from files under Application.persistentDataPath (shop, difficulty, tries, settings,
 * map and reward configs, and "final" levels). Every load ends in DeserializeObject, which runs an
 * XmlSerializer for the requested type. While the application is playing, loaded objects can be
 * kept in one static dictionary keyed by path, and both the Resources loader and the file loader
 * share it. Level loads also record the last level config and its name in static fields that other
 * code reads back later.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

using IOPath = System.IO.Path;

using Game.Base.Configs;

public static class ConfigLoader {

    /// <summary>
    /// Set to true by LoadFinalLevelConfig and reset to false by LoadLevelConfig, so it tells which
    /// of the two sources supplied the current level.
    /// </summary>
    public static bool finalLevelLoaded = false;
    /// <summary>
    /// Holds the name passed to the latest LoadLevelConfig or LoadFinalLevelConfig call;
    /// LoadConfigAtPath does not update it.
    /// </summary>
    public static string loadedLevelName;

    /// <summary>
    /// Replaced by every level load, including direct LoadConfigAtPath calls, and exposed read-only
    /// through LastLoadedLevelConfig.
    /// </summary>
    private static LevelConfig loadedLevelConfig;
    private static ShopConfig shopConfig;
    /// <summary>
    /// Path-keyed cache shared by both DeserializeObjectFrom methods; it is created on the first
    /// cached load and used only while the application is playing.
    /// </summary>
    private static Dictionary<string, object> loadedConfigs;

    /// <summary>
    /// Resources.Load paths leave out the file extension, so level names appended to this folder
    /// are given without ".xml".
    /// </summary>
    private const string LEVEL_CONFIGS_PATH               = "Configs/Levels";
    private const string FINAL_LEVELS_CONFIGS_PATH        = "Configs/Levels_Final";
    /// <summary>
    /// These GameConfigs paths are relative; LoadConfig and GetShopConfig join them to
    /// Application.persistentDataPath before reading.
    /// </summary>
    public const string SHOP_CONFIG_PATH                  = "GameConfigs/ShopConfig.xml";
    public const string EASY_DIFFICULTY_CONFIG            = "GameConfigs/EasyDifficultyConfig.xml";
    public const string NORMAL_DIFFICULTY_CONFIG          = "GameConfigs/NormalDifficultyConfig.xml";
    public const string HARD_DIFFICULTY_CONFIG            = "GameConfigs/HardDifficultyConfig.xml";
    public const string DYNAMIC_DIFFICULTY_CONFIG         = "GameConfigs/DynamicDifficultyConfig.xml";
    public const string NUM_OF_TRIES_CONFIG               = "GameConfigs/NumOfTriesConfig.xml";
    public const string GAME_SETTINGS_CONFIG              = "GameConfigs/GameSettingsConfig.xml";
    public const string MAP_CONFIG_PATH                   = "GameConfigs/MapConfig.xml";
    public const string CHEST_REWARD_CONFIG_PATH          = "GameConfigs/ChestRewardsConfig.xml";
    public const string DAILY_REWARD_CONFIG_PATH          = "GameConfigs/DailyRewardsConfig.xml";
    public static string QUESTS_CONFIG_PATH               = "GameConfigs/QuestsRewardsConfig.xml";

    public const string LEVELS_CONFIGS_FOLDER             = "Levels";

    public static LevelConfig LastLoadedLevelConfig {
        get {
            return loadedLevelConfig;
        }
    }

    /// <summary>
    /// Loads a level bundled under Resources/Configs/Levels with caching off, so each call parses
    /// the asset again and returns a new object.
    /// </summary>
    public static LevelConfig LoadLevelConfig(string configName)
    {
        finalLevelLoaded = false;
        loadedLevelName = configName;
        loadedLevelConfig = DeserializeObjectFromResources<LevelConfig>(string.Format("{0}/{1}", LEVEL_CONFIGS_PATH, configName), false);

        return loadedLevelConfig;
    }

    /// <summary>
    /// Reads persistentDataPath/Levels/configName.xml with caching off; for example, "Level_5"
    /// becomes .../Levels/Level_5.xml.
    /// </summary>
    public static LevelConfig LoadFinalLevelConfig(string configName)
    {
        finalLevelLoaded = true;
        loadedLevelName = configName;

        string path = IOPath.Combine(UnityEngine.Application.persistentDataPath, LEVELS_CONFIGS_FOLDER);
        path = IOPath.Combine(path, configName + ".xml");

        loadedLevelConfig = LoadConfigAtPath(path, false);
        return loadedLevelConfig;
    }

    public static MapConfig LoadMapConfig()
    {
        return LoadConfig<MapConfig>(MAP_CONFIG_PATH);
    }

    /// <summary>
    /// Takes a full file path; with useCached true (the default), a path already read during play
    /// returns the earlier instance.
    /// </summary>
    public static LevelConfig LoadConfigAtPath(string configPath, bool useCached = true)
    {
        loadedLevelConfig = DeserializeObjectFromFileSystem<LevelConfig>(configPath, useCached);
        return loadedLevelConfig;
    }

    /// <summary>
    /// Fills a new shop config from the ShopConfig dummy generators, replaces the in-memory shop
    /// and then writes it out through SaveShop.
    /// </summary>
    public static void CreateDummyShopConfig()
    {
        shopConfig = new ShopConfig();
        shopConfig.CreateDummyBoosterPacks();
        shopConfig.CreateDummyFeaturedPacks();
        shopConfig.CreateDummySinglePurchases();
        shopConfig.CreateDummyShopPacks();

        SaveShop();
    }

    public static void SaveShop()
    {
        // Writes the in-memory shop config into the Resources folder under Application.dataPath,
        // not into persistent data.
        SerializeObject(shopConfig, UnityEngine.Application.dataPath + "/Resources/GameConfigs/ShopConfig.xml.xml");
    }

    /// <summary>
    /// Reads the shop file from persistent data only when nothing is held in memory or forceReload
    /// is set; it keeps its own field and bypasses the loadedConfigs cache.
    /// </summary>
    public static ShopConfig GetShopConfig(bool forceReload = false)
    {
        if (shopConfig == null || forceReload)
        {
            byte[] bytes = System.IO.File.ReadAllBytes(IOPath.Combine(UnityEngine.Application.persistentDataPath, SHOP_CONFIG_PATH));
            shopConfig = DeserializeObject<ShopConfig>(bytes);
        }

        return shopConfig;
    }

    public static DynamicDifficultyConfig GetNormalDifficultyConfig()
    {
        return LoadConfig<DynamicDifficultyConfig>(NORMAL_DIFFICULTY_CONFIG);
    }

    public static DynamicDifficultyConfig GetEasyDifficultyConfig()
    {
        return LoadConfig<DynamicDifficultyConfig>(EASY_DIFFICULTY_CONFIG);
    }

    public static DynamicDifficultyConfig GetHardDifficultyConfig()
    {
        return LoadConfig<DynamicDifficultyConfig>(HARD_DIFFICULTY_CONFIG);
    }

    public static GlobalDynamicDifficultySettingsConfig GetDynamicDifficultyConfig()
    {
        return LoadConfig<GlobalDynamicDifficultySettingsConfig>(DYNAMIC_DIFFICULTY_CONFIG);
    }

    public static LevelsNumOfTriesValuesConfig GetNumOfTriesConfig()
    {
        return LoadConfig<LevelsNumOfTriesValuesConfig>(NUM_OF_TRIES_CONFIG);
    }

    public static GameSettingsConfig GetGameSettingsConfig()
    {
        return LoadConfig<GameSettingsConfig>(GAME_SETTINGS_CONFIG);
    }

    public static ChestRewardConfig GetChestRewardConfig()
    {
        return LoadConfig<ChestRewardConfig>(CHEST_REWARD_CONFIG_PATH);
    }

    public static QuestsRewardsConfig GetQuestsConfig()
    {
        return LoadConfig<QuestsRewardsConfig>(QUESTS_CONFIG_PATH);
    }

    public static DailyRewardsConfig GetDailyRewardConfig()
    {
        return LoadConfig<DailyRewardsConfig>(DAILY_REWARD_CONFIG_PATH);
    }

    /// <summary>
    /// Loads with caching on, so during play repeated calls to LoadMapConfig or any of the Get
    /// methods above return the same instance, and changes made to that instance are seen by later
    /// callers.
    /// </summary>
    private static T LoadConfig<T>(string path)
    {
        return DeserializeObjectFromFileSystem<T>(IOPath.Combine(UnityEngine.Application.persistentDataPath, path));
    }

    /// <summary>
    /// A cache hit needs cache true, play mode and an existing entry. On a miss the asset is parsed
    /// and is stored only when cache is true during play. Because the add runs only after a miss,
    /// the same key is not added twice.
    /// </summary>
    public static T DeserializeObjectFromResources<T>(string path, bool cache = true)
    {
        T obj;

        if (cache && UnityEngine.Application.isPlaying && loadedConfigs != null && loadedConfigs.ContainsKey(path))
        {
            // The cast assumes the entry was cached as T; if the same path was first loaded as a
            // different type, this throws InvalidCastException.
            obj = (T)loadedConfigs[path];
        }
        else
        {
            // Resources.Load returns null when no TextAsset exists at the path, and reading .bytes
            // then throws NullReferenceException.
            UnityEngine.TextAsset textAsset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(path);
            obj = DeserializeObject<T>(textAsset.bytes);

            if (cache && UnityEngine.Application.isPlaying)
            {
                if (loadedConfigs == null)
                {
                    loadedConfigs = new Dictionary<string, object>();
                }

                loadedConfigs.Add(path, obj);
            }
        }

        return obj;
    }

    /// <summary>
    /// Uses the same cache rules as DeserializeObjectFromResources but reads raw bytes from disk;
    /// File.ReadAllBytes throws if the file is missing.
    /// </summary>
    public static T DeserializeObjectFromFileSystem<T>(string path, bool cache = true)
    {
        T obj;

        if (cache && UnityEngine.Application.isPlaying && loadedConfigs != null && loadedConfigs.ContainsKey(path))
        {
            obj = (T)loadedConfigs[path];
        }
        else
        {
            byte[] bytes = System.IO.File.ReadAllBytes(path);
            obj = DeserializeObject<T>(bytes);

            if (cache && UnityEngine.Application.isPlaying)
            {
                if (loadedConfigs == null)
                {
                    loadedConfigs = new Dictionary<string, object>();
                }

                loadedConfigs.Add(path, obj);
            }
        }
        
        return obj;
    }

    /// <summary>
    /// Creates a new XmlSerializer on every call; malformed XML, or a root element that does not
    /// match T, makes Deserialize throw InvalidOperationException.
    /// </summary>
    public static T DeserializeObject<T>(byte[] bytes)
    {
        T obj;

        System.IO.MemoryStream stream = new System.IO.MemoryStream(bytes);
        XmlReader reader = XmlReader.Create(stream);

        XmlSerializer serializer = new XmlSerializer(typeof(T));
        obj = (T)serializer.Deserialize(reader);

        return obj;
    }

    public static void SerializeObject<T>(T objectToSerialize, string filepath)
    {
        // Produces tab-indented XML with each attribute on its own line; XmlWriter.Create
        // overwrites any existing file at filepath.
        XmlWriterSettings settings = new XmlWriterSettings { Indent = true, IndentChars = "\t", NewLineOnAttributes = true };
        XmlWriter writer = XmlWriter.Create(filepath, settings);
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        serializer.Serialize(writer, objectToSerialize);
        writer.Flush();
        writer.Close();
    }

}
