/*
 * Asset of global dynamic-difficulty tuning values; GlobalDynamicDifficultySettingsConfig mirrors
 * these fields for XML loading.
 */
using UnityEngine;

namespace Game.Base.Configs {

    public class GlobalDynamicDifficultySettings : ScriptableObject
    {
        public float colorUnitsPowerMultiplyer;
        public int firstDifficultyResetParam;
        public int secondDifficultyResetParam;
        public int maxTriesNum;
        public float easyNormalSwichCoefficient;
        public float normalHardSwitchCofficent;
    }
}
