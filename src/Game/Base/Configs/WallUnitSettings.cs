/*
 * Wall settings that extend UnitSettings with a score for color walls, plus a description string
 * and an icon string for each of red, green, blue, yellow and purple.
 */
using UnityEngine;

namespace Game.Base.Configs
{    
    public class WallUnitSettings : UnitSettings 
    {   
        public int scoresForColorWall;
        public string redWallDescription;
        public string greenWallDescription;
        public string blueWallDescription;
        public string yellowWallDescription;
        public string purpleWallDescription;

        public string redWallIcon;
        public string greenWallIcon;
        public string blueWallIcon;
        public string yellowWallIcon;
        public string purpleWallIcon;

    }
}
