/*
 * Loads a background prefab from Resources, chosen by location type and by day or night, then
 * clones it under this object at local origin. Each successful call creates a new instance. The
 * background field holds only the most recent clone.
 */
using Game.Base.Configs;
using UnityEngine;

namespace Game.Controllers
{
	public class LocationGraphicsController : MonoBehaviour
	{
	    /// <summary>
	    /// Paths are relative to a Resources folder, as Resources.Load expects.
	    /// </summary>
	    private const string FOREST_LOCATION_PREFAB_NAME = "Prefabs/GameLocationsBackgrounds/ForestLocation";
	    private const string NIGHT_FOREST_LOCATION_PREFAB_NAME = "Prefabs/GameLocationsBackgrounds/ForestLocationNight";
	    private const string HILLS_LOCATION_PREFAB_NAME = "Prefabs/GameLocationsBackgrounds/HillsLocation";
	    private const string NIGHT_HILLS_LOCATION_PREFAB_NAME = "Prefabs/GameLocationsBackgrounds/HillsLocationNight";
	    private const string VILLAGE_LOCATION_PREFAB_NAME = "Prefabs/GameLocationsBackgrounds/VillageLocation";
	    private const string NIGHT_VILLAGE_LOCATION_PREFAB_NAME = "Prefabs/GameLocationsBackgrounds/VillageLocationNight";

		private tk2dTiledSprite background;

		public void SetLocationBackground(LOCATION_TYPE locationType, bool night)
		{
			string resourceName = null;
			// Each supported type maps to a day or a night path; e.g. HILLS with night true
			// selects the HillsLocationNight path.
			switch(locationType)
			{
			        case LOCATION_TYPE.FOREST:
			            {
			                if (night)
			                {
			                    resourceName = NIGHT_FOREST_LOCATION_PREFAB_NAME;
			                }
			                else
			                {
			                    resourceName = FOREST_LOCATION_PREFAB_NAME;
			                }
			                break;
			            }
			            case LOCATION_TYPE.VILLAGE:
			            {
			                if (night)
                            {
                                resourceName = NIGHT_VILLAGE_LOCATION_PREFAB_NAME;
                            }
                            else
                            {
                                resourceName = VILLAGE_LOCATION_PREFAB_NAME;
                            }
			                break;
			            }
			            case LOCATION_TYPE.HILLS:
			            {
			                if (night)
                            {
                                resourceName = NIGHT_HILLS_LOCATION_PREFAB_NAME;
                            }
                            else
                            {
                                resourceName = HILLS_LOCATION_PREFAB_NAME;
                            }
			                break;
			            }
			        // For an unsupported type only an error is logged here, and resourceName stays
			        // null.
			        default:
					Debug.LogError("location was not implemented");
				    break;
			}

			var prefab = Resources.Load<tk2dTiledSprite>(resourceName);
			
			// A null result stops the method before anything is instantiated. It comes from a
			// missing asset or from one without a tk2dTiledSprite component.
			if(prefab == null)
			{
				Debug.LogError("invalid prefab type or location");
				return;
			}
			
			// The clone replaces any earlier reference held in background.
			background = (tk2dTiledSprite)Instantiate(prefab);
		    // Parenting first and then zeroing localPosition places the clone exactly at this
		    // object's origin.
		    background.transform.parent = transform;
			background.transform.localPosition = Vector3.zero;
		}
	}
}
