/*
 * Serializable pairing of one reward with the stars needed for it.
 */
using System;

namespace Game.Base.Configs
{
    [Serializable]
    public class ChestReward
    {
        public Reward reward;
        public int starsNeeded;
    }
}
