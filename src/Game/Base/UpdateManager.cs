using System;
using System.Collections;
using System.IO;
using Game.Base.Configs;
using Game.UI.Menu;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using UnityEngine.Networking;

namespace Game.Base
{
    /// <summary>
    /// Keeps the configs that ConfigLoader reads under persistentDataPath: puts the ones shipped in
    /// Resources in place where missing, and takes newer versions from the update server, each
    /// config type (game configs, the levels of each location) checked at most once per
    /// GameSettingsConfig.updateCheckIntervalInHours. The callbacks run in every case, also when the
    /// server can't be reached.
    /// </summary>
    public class UpdateManager
    {
        public const string GAME_CONFIGS_TYPE = "gameConfigs";
        public const string LOCATION_FOREST_TYPE = "locationForest";
        public const string LOCATION_VILLAGE_TYPE = "locationVillage";
        public const string LOCATION_HILLS_TYPE = "locationHills";

        // Resources folders of the shipped configs, and their folders under persistentDataPath.
        private const string BUNDLED_GAME_CONFIGS_PATH = "Configs/GameConfigs";
        private const string BUNDLED_LEVELS_PATH = "Configs/Levels";
        private const string GAME_CONFIGS_FOLDER = "GameConfigs";
        private const string VERSIONS_FILE_NAME = "ConfigVersions.xml";

        private static UpdateManager instance = null;

        private ConfigVersions currentVersions;
        private bool lastCheckTookUpdate;

        private UpdateManager()
        {
        }

        public static UpdateManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UpdateManager();
                }

                return instance;
            }
        }

        /// <summary>
        /// Versions of the configs in place; null until the startup check has read them.
        /// </summary>
        public ConfigVersions CurrentVersions
        {
            get { return currentVersions; }
        }

        /// <summary>
        /// Puts the shipped configs and levels in place where missing (files already there are
        /// kept), checks the game configs and then the levels of the location about to load for a
        /// newer version, hands the shop config to ShopManager, then calls onDone.
        /// </summary>
        public IEnumerator CheckUpdatesConfigsOnStartup(Action onDone)
        {
            PutShippedConfigsInPlace();
            LoadVersions();

            yield return CheckWebUpdate(GAME_CONFIGS_TYPE, GameConfigsFolder);
            // A newer shop config on disk replaces the one ConfigLoader keeps in memory.
            ShopManager.Instance.SetConfig(ConfigLoader.GetShopConfig(lastCheckTookUpdate));

            yield return CheckWebUpdate(GetConfigType(MapLoader.locationToLoad), LevelsFolder);

            if (onDone != null)
            {
                onDone();
            }
        }

        /// <summary>
        /// Checks the levels of the given location for a newer version, then calls onDone.
        /// </summary>
        public IEnumerator CheckConfigsWebUpdatesForLocation(LOCATION_TYPE location, Action onDone)
        {
            if (currentVersions == null)
            {
                LoadVersions();
            }

            yield return CheckWebUpdate(GetConfigType(location), LevelsFolder);

            if (onDone != null)
            {
                onDone();
            }
        }

        /// <summary>
        /// Puts the shipped configs and levels in place where missing; the game's start calls it
        /// before anything reads them.
        /// </summary>
        public static void PutShippedConfigsInPlace()
        {
            PutBundledConfigsInPlace(BUNDLED_GAME_CONFIGS_PATH, GameConfigsFolder);
            PutBundledConfigsInPlace(BUNDLED_LEVELS_PATH, LevelsFolder);
        }

        private static string GameConfigsFolder
        {
            get { return Path.Combine(Application.persistentDataPath, GAME_CONFIGS_FOLDER); }
        }

        private static string LevelsFolder
        {
            get { return Path.Combine(Application.persistentDataPath, ConfigLoader.LEVELS_CONFIGS_FOLDER); }
        }

        private static string VersionsFilePath
        {
            get { return Path.Combine(Application.persistentDataPath, VERSIONS_FILE_NAME); }
        }

        /// <summary>
        /// Writes each XML TextAsset of the Resources folder as targetFolder/name.xml unless that
        /// file already exists.
        /// </summary>
        private static void PutBundledConfigsInPlace(string resourcesPath, string targetFolder)
        {
            Directory.CreateDirectory(targetFolder);

            TextAsset[] configs = Resources.LoadAll<TextAsset>(resourcesPath);
            for (int i = 0; i < configs.Length; i++)
            {
                string path = Path.Combine(targetFolder, configs[i].name + ".xml");
                if (!File.Exists(path))
                {
                    File.WriteAllBytes(path, configs[i].bytes);
                }
            }
        }

        /// <summary>
        /// Reads the versions file; without one the configs in place are the shipped ones (all 0).
        /// </summary>
        private void LoadVersions()
        {
            if (File.Exists(VersionsFilePath))
            {
                currentVersions = ConfigLoader.DeserializeObjectFromFileSystem<ConfigVersions>(VersionsFilePath, false);
            }
            else
            {
                currentVersions = new ConfigVersions();
                ConfigLoader.SerializeObject(currentVersions, VersionsFilePath);
            }
        }

        /// <summary>
        /// Unless this config type was checked within the interval, asks the update server for its
        /// latest version; a newer one is downloaded, unpacked into targetFolder and its version
        /// saved. Any failure leaves the configs in place and lets the next call try again.
        /// Sets lastCheckTookUpdate.
        /// </summary>
        private IEnumerator CheckWebUpdate(string configType, string targetFolder)
        {
            lastCheckTookUpdate = false;

            int intervalInHours = ConfigLoader.GetGameSettingsConfig().updateCheckIntervalInHours;
            if ((DateTime.Now - PlayerParams.GetLastWebUpdateCheckTime(configType)).TotalHours < intervalInHours)
            {
                Debug.Log("update check skipped for " + configType);
                yield break;
            }

            int localVersion = GetVersion(configType);
            WaitForUpdateInfoDownload updateInfo = new WaitForUpdateInfoDownload("/" + configType, localVersion);
            yield return updateInfo;

            if (updateInfo.Error || updateInfo.RetrievedResponseData == null)
            {
                Debug.Log("update check failed for " + configType);
                yield break;
            }

            int latestVersion;
            string archiveURL = updateInfo.RetrievedResponseData.latestVersionURL;
            if (!int.TryParse(updateInfo.RetrievedResponseData.latestVersion, out latestVersion)
                || latestVersion <= localVersion || string.IsNullOrEmpty(archiveURL))
            {
                Debug.Log(configType + " is up to date, version " + localVersion);
                PlayerParams.SetLastWebUpdateCheckTime(configType, DateTime.Now);
                yield break;
            }

            UnityWebRequest archiveRequest = UnityWebRequest.Get(archiveURL);
            archiveRequest.timeout = 30;
            yield return archiveRequest.Send();

            while (!archiveRequest.isDone)
            {
                yield return null;
            }

            if (archiveRequest.isError)
            {
                Debug.Log("update download failed for " + configType + ": " + archiveRequest.error);
                yield break;
            }

            if (UnpackArchive(archiveRequest.downloadHandler.data, configType, targetFolder))
            {
                SetVersion(configType, latestVersion);
                ConfigLoader.SerializeObject(currentVersions, VersionsFilePath);
                PlayerParams.SetLastWebUpdateCheckTime(configType, DateTime.Now);
                lastCheckTookUpdate = true;
                Debug.Log(configType + " updated to version " + latestVersion);
            }
        }

        /// <summary>
        /// Saves the zip archive beside the configs and extracts every entry into targetFolder,
        /// overwriting the files there. False when the archive can't be unpacked.
        /// </summary>
        private static bool UnpackArchive(byte[] archiveBytes, string configType, string targetFolder)
        {
            string archivePath = Path.Combine(Application.persistentDataPath, configType + ".zip");
            try
            {
                File.WriteAllBytes(archivePath, archiveBytes);
                FastZip fastZip = new FastZip();
                fastZip.ExtractZip(archivePath, targetFolder, FastZip.Overwrite.Always, null, null, null, true);
                return true;
            }
            catch (Exception e)
            {
                Debug.Log("unzip failed for " + configType + ": " + e.Message);
                return false;
            }
            finally
            {
                File.Delete(archivePath);
            }
        }

        private static string GetConfigType(LOCATION_TYPE location)
        {
            switch (location)
            {
                case LOCATION_TYPE.VILLAGE:
                    return LOCATION_VILLAGE_TYPE;
                case LOCATION_TYPE.HILLS:
                    return LOCATION_HILLS_TYPE;
                default:
                    return LOCATION_FOREST_TYPE;
            }
        }

        private int GetVersion(string configType)
        {
            switch (configType)
            {
                case GAME_CONFIGS_TYPE:
                    return currentVersions.gameConfigs;
                case LOCATION_VILLAGE_TYPE:
                    return currentVersions.locationVillage;
                case LOCATION_HILLS_TYPE:
                    return currentVersions.locationHills;
                default:
                    return currentVersions.locationForest;
            }
        }

        private void SetVersion(string configType, int version)
        {
            switch (configType)
            {
                case GAME_CONFIGS_TYPE:
                    currentVersions.gameConfigs = version;
                    break;
                case LOCATION_VILLAGE_TYPE:
                    currentVersions.locationVillage = version;
                    break;
                case LOCATION_HILLS_TYPE:
                    currentVersions.locationHills = version;
                    break;
                default:
                    currentVersions.locationForest = version;
                    break;
            }
        }
    }
}
