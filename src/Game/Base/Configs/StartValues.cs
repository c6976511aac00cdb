/*
 * Unity asset with the starting energy cap, the starting coins and a starting count for each
 * booster.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game.Base.Boosters;

namespace Game.Base.Configs
{
    public class StartValues : ScriptableObject
    {
        [SerializeField]
        List<BoosterCount> boostersCount;

        public int maxEnergieValueBase = 5;
        public int startCoinsCount = 100;

        /// <summary>
        /// List.Find returns a default BoosterCount when nothing matches. So an unlisted booster
        /// yields 0, the same as a null list, and if a booster is listed twice the first entry
        /// wins.
        /// </summary>
        public int GetStartBoosterCount(BoosterType boosterType)
        {
            int count = 0;
            if(boostersCount != null)
            {
                count = boostersCount.Find(item => item.boosterType == boosterType).boosterCount;
            }
            return count;
        }

        [Serializable]
        private struct BoosterCount
        {
            public BoosterType boosterType;
            public int boosterCount;
        }
    }
}
