/*
 * ScriptableObject counterpart of ChestRewardConfig with the same reward array, count and index
 * lookup, edited as a Unity asset instead of XML.
 */
using UnityEngine;

namespace Game.Base.Configs
{
    public class ChestRewardSettings : ScriptableObject
	{
        [SerializeField]
        public ChestReward[] rewards;

        public int RewardsCount
        {
            get { return rewards.Length; }
        }

        public ChestReward GetRewardByIndex(int rewardIndex)
        {
            return rewards[rewardIndex];
        }
		
    }
}
