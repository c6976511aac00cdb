/*
 * Asset form of DailyRewardsConfig with the same per-day reward array.
 */
using UnityEngine;

namespace Game.Base.Configs
{
	public class DailyRewardsSettings : ScriptableObject
	{
		public Reward[] rewardsByDays;
	}
}
