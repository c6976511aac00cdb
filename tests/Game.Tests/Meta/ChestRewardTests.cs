using Game.Base.Configs;
using Game.UI.Dialogs;
using Gameplay;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Meta
{
	// M10: the win dialog's chest bar fills with the level's stars and, full, opens the chest reward.
	public class ChestRewardTests : MetaTest
	{
		[Fact]
		public void StarsFillingTheChestBarGrantTheChestAndStartTheNextOneFromNoStars()
		{
			StartLevel(12, 11);
			// The level's three stars, as saved at the win, complete the first chest's nine.
			PlayerParams.StarsForChestReward = 9;
			int coins = PlayerParams.Coins;
			GameplayScene.UI.ShowWinScreen(1000, 3, 3, 0);
			Assert.True(Engine.RunUntil(() => Shown<ChestRewardDialog>() != null, 5));
			WinDialog win = Shown<WinDialog>();
			Assert.Equal(coins + 50, PlayerParams.Coins);
			Assert.Equal(0, PlayerParams.StarsForChestReward);
			Assert.Equal(1, PlayerParams.CurrentChestRewardIndex);
			Assert.Equal("0/15", Find(win, "Panel/ChestBar/ChestRewardScoresText").GetComponent<Text>().text);

			ChestRewardDialog chest = Shown<ChestRewardDialog>();
			Engine.Step(30);
			Click(chest, "Panel/OpenChestButton");
			Assert.True(Engine.RunUntil(() => Find(chest, "Panel/AcceptButton").activeSelf, 10));
			Assert.Equal("50", Find(chest, "Panel/Rewards/One/Reward1/CountText").GetComponent<Text>().text);
			Click(chest, "Panel/AcceptButton");
			Assert.True(chest == null);
			Restart();
			Assert.Equal(coins + 50, PlayerParams.Coins);
			Assert.Equal(1, PlayerParams.CurrentChestRewardIndex);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
