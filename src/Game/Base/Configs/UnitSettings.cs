/*
 * Base unit settings asset: attack value, score (default 1), name key and description key.
 */
using UnityEngine;

namespace Game.Base.Configs
{
    public class UnitSettings : ScriptableObject
    {
        public int attackValue;
        public int scores = 1;
        public string unitNameKey;
        public string unitDescriptionKey;
    }
}
