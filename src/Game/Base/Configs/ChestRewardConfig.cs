/*
 * XML-loaded array of chest rewards with a count and an index lookup; an out-of-range index
 * throws.
 */
namespace Game.Base.Configs
{
    public class ChestRewardConfig
    {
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
