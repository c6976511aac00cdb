/*
 * Builds the map scene for the location held in the static locationToLoad. It instantiates that
 * location's map prefab and passes it the configured level data together with the location's first
 * global level number. It may also show the all-levels-complete dialog. Level numbering runs on
 * across locations in the order of the settings' levelsCountPerLocation list, which both Awake and
 * GetLocationForLevel walk. The dialog-shown flag is static, so it keeps its value across scene
 * loads.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Base.Configs;
using Game.ExternalServices.Facebook;
using Game.Base;

namespace Game.UI.Menu {
	public class MapLoader : MonoBehaviour {
		/// <summary>
		/// Must be set before the scene with this component loads, because Awake reads it once.
		/// </summary>
		public static LOCATION_TYPE locationToLoad;
		public static LOCATION_TYPE LastLoadedLocation { get { return locationToLoad; } }

		int maxLevelAvailable = -1;

		static bool allLevelsCompleteWindowShown = false;

		void Awake ()
		{
			MapConfig mapConfig = ConfigLoader.LoadMapConfig ();
			Map map = LoadMapForLocation(locationToLoad);
			MapLocationConfig mapLocationConfig = mapConfig.locations.Find (item => item.locationType == locationToLoad);
			if (mapLocationConfig.levels == null) {
				mapLocationConfig.levels = new List<ParamPair>();
			}
			MapSettings mapSettings = Settings.GetMapSettings ();
			// Sums the level counts of the locations listed before this one: with counts 40, 40
			// and 40, the third location starts at 81.
			int startLevelNum = 1;
			for (int i = 0; i < mapSettings.levelsCountPerLocation.Count; i++) {
				LocationLevelsCount item = mapSettings.levelsCountPerLocation [i];
				if (item.locationType == locationToLoad) {
					break;
				}
				startLevelNum += item.levelsCount;
			}
			map.Initialize(mapLocationConfig.levels, startLevelNum);

			if (maxLevelAvailable == -1) {
				// The last level key of the last configured location is taken as the highest
				// level; keys are parsed as integers, so a non-numeric key throws FormatException.
				List<ParamPair> levelsData2 = mapConfig.locations [mapConfig.locations.Count - 1].levels;
				maxLevelAvailable = int.Parse(levelsData2 [levelsData2.Count - 1].Key);
			}
			if (PlayerParams.AvailableLevelNum > maxLevelAvailable) {
				// Shown once per session, or again whenever the last loaded level was 120.
				if (allLevelsCompleteWindowShown == false || PlayerParams.LastLoadedLevelNum == 120) {
					Dialogs.AllLevelsCompleteDialog alCD = Dialogs.DialogsController.CreateAllLevelsCompleteDialog ();
					alCD.InitializeWithData (new Dialogs.AllLevelsCompleteDialogDialogData ());
					alCD.Show ();
					allLevelsCompleteWindowShown = true;
				}
			}
		}
			
		/// <summary>
		/// Adds up counts location by location until the level fits: with counts 40, 40 and 40,
		/// level 50 gives the second location. A level beyond the total returns the last listed
		/// location, and an empty list returns FOREST.
		/// </summary>
		public static LOCATION_TYPE GetLocationForLevel(int levelNum)
		{
			MapSettings mapSettings = Settings.GetMapSettings ();
			LOCATION_TYPE location = LOCATION_TYPE.FOREST;
			int levelsCount = 0;
			for (int i = 0; i < mapSettings.levelsCountPerLocation.Count; i++) {
				LocationLevelsCount item = mapSettings.levelsCountPerLocation [i];
				levelsCount += item.levelsCount;
				location = item.locationType;
				if (levelNum <= levelsCount) {
					break;
				}
			}
			return location;
		}

		/// <summary>
		/// Only the three listed locations have a prefab path; the loaded Map prefab is
		/// instantiated at the world origin.
		/// </summary>
		Map LoadMapForLocation(LOCATION_TYPE location)
		{
			string path = null;
			MapSettings mapSettings = Settings.GetMapSettings ();
			switch (location) {
			case LOCATION_TYPE.FOREST:
				path = mapSettings.forestMapPrefabPath;
				break;
			case LOCATION_TYPE.VILLAGE:
				path = mapSettings.villageMapPrefabPath;
				break;
			case LOCATION_TYPE.HILLS:
				path = mapSettings.hillsMapPrefabPath;
				break;
			}
			Map map = Instantiate (Resources.Load<Map> (path));
			map.transform.position = Vector3.zero;
			return map;
		}
	}
}
