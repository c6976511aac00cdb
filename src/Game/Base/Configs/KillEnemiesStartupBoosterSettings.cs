/*
 * Tuning asset for the kill-enemies startup booster: camera speed, destroy distance, wait time,
 * meteor offset and fall time.
 */
using UnityEngine;

namespace Game.Base.Configs
{
    public class KillEnemiesStartupBoosterSettings  : ScriptableObject
    {
        public float cameraMoveSpeed;
        public float destroyDistance;
        public float waitAfterBooster;
        public float meteorOffset;
        public float meteorFallTime;

    }

}
