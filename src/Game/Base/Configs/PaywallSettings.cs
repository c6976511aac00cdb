/*
 * Asset holding a paywall duration in hours and an array of paywall levels.
 */
using UnityEngine;

namespace Game.Base.Configs
{
    public class PaywallSettings : ScriptableObject
    {
        public int durationHours;
        public int[] paywallLevels;
    }
}
