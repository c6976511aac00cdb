/*
 * Skeleton settings: adds an immortal-state description key and a strength multiplier, default 2.
 */
using UnityEngine;

namespace Game.Base.Configs
{
    public class SkeletonUnitSettings : UnitSettings
    {
        public string descriptionKeySkeletonImmortal;
        public bool multiplyStrengthAlways = false;
        public float strengthMultiplyer = 2;
    }
}
