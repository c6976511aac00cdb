/*
 * Unity asset holding a player unit's name key, a description key and an icon name for each level,
 * and the attack values for levels 1 to 3, with maxLevel defaulting to 3.
 */
using UnityEngine;

namespace Game.Base.Configs
{
    public class PlayerUnitSettings : ScriptableObject
    {
        public string unitNameKey;
        public string unitDescriptionKeylvl1;
        public string unitDescriptionKeylvl2;
        public string unitDescriptionKeylvl3;
        public string unitIconName;
        public string unitLevel2IconName;
        public string unitLevel3IconName;

        public int attackLevel1 = 1;
        public int attackLevel2 = 3;
        public int attackLevel3 = 9;
        public int maxLevel = 3;
    }
}
