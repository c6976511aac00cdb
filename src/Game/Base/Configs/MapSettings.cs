/*
 * Asset with prefab paths for the forest, village and hills maps and a levels count per location;
 * ParamPair is a plain key-to-LevelParams pair defined beside it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Base.Configs
{
    public struct ParamPair
    {
        public string Key;
        public LevelParams Value;

        public ParamPair(string key, LevelParams value)
        {
            Key = key;
            Value = value;
        }
    }
    public class MapSettings : ScriptableObject
    {
        public string forestMapPrefabPath;
        public string villageMapPrefabPath;
        public string hillsMapPrefabPath;

        public List<LocationLevelsCount> levelsCountPerLocation;
    }
}
