/*
 * From available level 10 on, fills the chest reward bar and label from the player's stars toward
 * the next chest's star requirement. Below that it shows a localized not-available message
 * instead.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Base.Configs;
using SmartLocalization;

namespace Game.UI.Menu
{
	public class RewardProgressBar : MonoBehaviour
	{
		const string DAILY_REWARD_NOT_AVAILABLE = "daily_reward_not_available_now";
		[SerializeField]
		private Text chestRewardScoresText;
		[SerializeField]
		private Image progressBarFill;
		[SerializeField]
		private Text dailyRewardNotReadyOnTutorialText;
		string dailyScoresString;

		void Awake ()
		{
			if (PlayerParams.AvailableLevelNum >= 10) {
				int index = PlayerParams.CurrentChestRewardIndex;
				// At exactly level 10 with index 0, the next reward config (index 1) is used.
				if (PlayerParams.AvailableLevelNum == 10 && PlayerParams.CurrentChestRewardIndex == 0) {
					index++;
				}
				ChestReward reward = ConfigLoader.GetChestRewardConfig ().GetRewardByIndex (index);
				int needCount = reward.starsNeeded;
				dailyScoresString = chestRewardScoresText.text;
				// The label's own text serves as the format string, with {0} for stars collected
				// and {1} for stars needed; for example, 6 of 15 fills 0.4 of the bar.
				chestRewardScoresText.text = string.Format (dailyScoresString, PlayerParams.StarsForChestReward, needCount);
				progressBarFill.fillAmount = (float)PlayerParams.StarsForChestReward / (float)needCount;
			} else {
				chestRewardScoresText.gameObject.SetActive (false);
				dailyRewardNotReadyOnTutorialText.gameObject.SetActive (true);
				// The localized message receives 9 as its format argument.
				dailyRewardNotReadyOnTutorialText.text = string.Format (LanguageManager.Instance.GetTextValue (DAILY_REWARD_NOT_AVAILABLE), 9);
			}
		}
	}
}
