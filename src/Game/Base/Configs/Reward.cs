/*
 * Serializable reward: a single- or multi-item kind, plus contents that each name a shop
 * PurchaseType and a count.
 */
using System;

namespace Game.Base.Configs
{
    [Serializable]
    public class Reward
    {
        public RewardType rewardType;
        public RewardContents[] rewardContents;

        public enum RewardType
        {
            SINGLE_ITEM,
            MULTIPLE_ITEMS
        }

        [Serializable]
        public class RewardContents
        {
            public ShopConfig.PurchaseType rewardType;
            public int rewardCount;
        }
    }
}
