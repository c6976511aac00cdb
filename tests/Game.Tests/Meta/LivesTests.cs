/*
 * Drives the game through MetaTest helpers to check lives: starting a level spends one, its
 * restore time is saved and shown on the map's hearts timer, and lives come back when due or
 * aren't spent during endless lives.
 */
using System;
using Game.Base.Configs;
using Map;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Meta
{
	// M7: lives spent to play a level, restored over time by the map's hearts timer, and endless lives.
	public class LivesTests : MetaTest
	{
		[Fact]
		public void PlayingSpendsALifeWhoseRestoreTimeIsSavedAndTheHeartsRestoreItWhenDue()
		{
			StartLevel(12, 11);
			Assert.Equal(4, PlayerParams.Energie);

			// Reopening the map after a restart still shows four lives and a countdown just under
			// thirty minutes, so the restore time was saved.
			Restart();
			StartToMap(12);
			Assert.Equal("4", MapScene.HeartsNumberText.text);
			Assert.StartsWith("29:", MapScene.HeartsTimerText.text);

			// Half an hour later.
			PlayerParams.NextEnergieRestoreTime = DateTime.Now;
			// The steps let the hearts timer see the due time and restore the fifth life.
			Engine.Step(45);
			Assert.Equal("5", MapScene.HeartsNumberText.text);
			Assert.Equal("Full", MapScene.HeartsTimerText.text);
			Restart();
			Assert.Equal(5, PlayerParams.Energie);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AwayForTwoRestoreTimesTheHeartsGiveBothLivesAndCountOnFromTheLastRestore()
		{
			StartToMap(12);
			for (int i = 0; i < 4; i++)
				Assert.True(PlayerParams.ConsumeEnergie());
			// With one life left and a restore due 40 minutes ago at 30-minute steps, lives return
			// at -40 and -10, giving 3, and the next is due at +20, shown as "19:".
			PlayerParams.NextEnergieRestoreTime = DateTime.Now.AddMinutes(-40);

			Restart();
			StartToMap(12);
			Assert.Equal("3", MapScene.HeartsNumberText.text);
			Assert.StartsWith("19:", MapScene.HeartsTimerText.text);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void WithEndlessLivesTheHeartsCountItDownAndPlayingSpendsNone()
		{
			StartToMap(12);
			PlayerParams.SetEndlessEnergie(DateTime.Now, TimeSpan.FromMinutes(30));
			Engine.Step(45);
			// During endless lives the icon replaces the number.
			Assert.True(Find(MapScene.HeartsNumberText.transform.parent, "EndlessEnergieIcon").GetComponent<Image>().enabled);
			Assert.False(MapScene.HeartsNumberText.enabled);
			Assert.StartsWith("29:", MapScene.HeartsTimerText.text);

			PlayFromMap(11);
			Assert.Equal(5, PlayerParams.Energie);

			// A second grant while the first runs lengthens it, also after a restart.
			PlayerParams.SetEndlessEnergie(DateTime.Now, TimeSpan.FromMinutes(30));
			Restart();
			StartToMap(12);
			// About 29 minutes left plus another 30 shows as "59:".
			Assert.StartsWith("59:", MapScene.HeartsTimerText.text);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
