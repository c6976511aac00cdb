/*
 * XML-loaded list of map locations, read from persistent data by ConfigLoader.LoadMapConfig.
 */
using System.Collections.Generic;

namespace Game.Base.Configs
{
    public class MapConfig : Config
    {
        public List<MapLocationConfig> locations;     
    }
}
