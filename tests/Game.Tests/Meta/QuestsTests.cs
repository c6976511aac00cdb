using Game.Base.Configs;
using Game.Base.Quests;
using Game.UI.Dialogs;
using Gameplay;
using Map;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Meta
{
	// M11: quests counted from the levels' events, their coins collected in the quests dialog, a new quest after.
	public class QuestsTests : MetaTest
	{
		// Plays the level from the map through one attack to its win, then leaves the win dialog for the map.
		void WinLevelAndReturn(int level)
		{
			PlayFromMap(level);
			Click(GameplayScene.AttackButton, "");
			Assert.True(Engine.RunUntil(() => Shown<WinDialog>() != null, 60));
			Click(Shown<WinDialog>(), "Panel/DismissButton");
			Assert.True(RunUntilScene("map"));
		}

		static string[] Progress() => System.Array.ConvertAll(QuestEventsObserver.ActiveQuests, quest => quest.QuestType + " " + quest.CurrentValue + "/" + quest.CompleteValue);

		[Fact]
		public void KilledEnemiesAndPassedLevelsCountAndACompletedQuestPaysItsCoinsForANewQuest()
		{
			StartToMap(11);
			WinLevelAndReturn(11);
			Assert.Equal(new[] { "DESTROY_ENEMIE 6/10", "MATCH_KNIGHTS 0/15", "LEVEL_PASS 1/3" }, Progress());
			Assert.Null(Shown<QuestsDialog>());

			WinLevelAndReturn(11);
			QuestsDialog dialog = Shown<QuestsDialog>();
			Assert.Equal("10/10", Find(dialog, "Panel/Quests/Quest1/ProgressText").GetComponent<Text>().text);
			int coins = PlayerParams.Coins;
			Click(dialog, "Panel/Quests/Quest3/ReceiveRewardButton");
			Assert.Equal(coins, PlayerParams.Coins);
			Click(dialog, "Panel/Quests/Quest1/ReceiveRewardButton");
			Assert.Equal(coins + 20, PlayerParams.Coins);
			QuestBase next = QuestEventsObserver.ActiveQuests[0];
			Assert.Equal(0, next.CurrentValue);
			Assert.Equal("0/" + next.CompleteValue, Find(dialog, "Panel/Quests/Quest1/ProgressText").GetComponent<Text>().text);

			Restart();
			Assert.Equal(new[] { next.QuestType + " 0/" + next.CompleteValue, "MATCH_KNIGHTS 0/15", "LEVEL_PASS 1/3" }, Progress());
			Assert.Equal(coins + 20, PlayerParams.Coins);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
