/*
 * Tuning asset for the meteors booster, defaulting to a destroy distance of 400, a fall time of
 * 1.5 and an offset of -1000.
 */
using UnityEngine;

namespace Game.Base.Configs
{
	public class MeteorsBoosterSettings : ScriptableObject
    {
        public float destroyDistance = 400;
        public float meteorFallTime = 1.5f;
        public float meteorOffset = -1000;
    }
}
