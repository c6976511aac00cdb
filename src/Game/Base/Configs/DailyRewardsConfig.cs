/*
 * Per-day rewards in array order, loaded from XML by ConfigLoader.GetDailyRewardConfig.
 */
using UnityEngine;

namespace Game.Base.Configs
{
	public class DailyRewardsConfig : Config
	{
		public Reward[] rewardsByDays;
	}
}
