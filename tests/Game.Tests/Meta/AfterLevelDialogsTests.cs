/*
 * Plays a level from the map through the MetaTest base. It then calls the level UI's win or lose
 * screen, or opens the continue dialog directly, and clicks through each dialog by child path. The
 * asserts check PlayerParams and the scene that follows. OfferExtraWave builds the continue dialog
 * and attaches a handler that removes itself after one acceptance.
 */
using System.Linq;
using Game.Base.Boosters;
using Game.Base.Boosters.Startup;
using Game.Base.Configs;
using Game.UI.Dialogs;
using Gameplay;
using Map;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Meta
{
	// M4: the dialogs after a level, as the level's UIController and GameController open them.
	public class AfterLevelDialogsTests : MetaTest
	{
		[Fact]
		public void WinDialogCountsScoreAndCoinsShowsStarsAndGoesOnToTheNextLevelOnTheMap()
		{
			// Level 12 is available and level 11 is played, so a win leads on to level 12.
			StartLevel(12, 11);
			// The asserts below expect a score of 1200, two of three stars full and 35 bonus coins
			// from these arguments.
			GameplayScene.UI.ShowWinScreen(1200, 2, 2, 35);
			Engine.Step(60);
			WinDialog win = Shown<WinDialog>();
			Assert.Equal("1200", Find(win, "Panel/ScoresText").GetComponent<Text>().text);
			Assert.Equal("+ 35", Find(win, "Panel/BonusCoinsText").GetComponent<Text>().text);
			Sprite full = Resources.Load<Sprite>("Sprites/star_full");
			// Star i counts as full when its sprite is the loaded star_full sprite, so true, true,
			// false means two stars.
			Assert.Equal(new[] { true, true, false }, new[] { 1, 2, 3 }.Select(i => Find(win, "Panel/Stars/Star" + i).GetComponent<Image>().sprite == full));

			Click(win, "Panel/AcceptButton");
			Assert.True(RunUntilScene("map"));
			// Back on the map, the next level's dialog opens by itself, for level 12.
			Assert.True(Engine.RunUntil(() => Shown<OpenLevelDialog>() != null, 10));
			OpenLevelDialog next = Shown<OpenLevelDialog>();
			Assert.Equal("Level 12", Find(next, "Panel/LevelText").GetComponent<Text>().text);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void LoseDialogRetriesTheLevelWithTheCheckedStartupBoosterSpent()
		{
			StartLevel(12, 11);
			// Lives and the extra-moves count are read before the retry so the checks below can
			// see what the retry spends.
			int lives = PlayerParams.Energie, moves = PlayerParams.GetBoosterCount(BoosterType.STARTUP_ADDITIONAL_MOVES);
			GameplayScene.UI.ShowLoseScreen(false);
			Engine.Step(30);
			LooseDialog lose = Shown<LooseDialog>();
			// Clicking the aura booster checks it for the retry, next to the extra-moves booster.
			Click(lose, "Panel/Boosters/BoosterAura");
			Click(lose, "Panel/RetryButton");

			Assert.True(RunUntilScene("gameplay_scene"));
			// The extra moves booster is checked by itself while the player owns some.
			Assert.Equal(moves - 1, PlayerParams.GetBoosterCount(BoosterType.STARTUP_ADDITIONAL_MOVES));
			Assert.Equal(2, PlayerParams.GetBoosterCount(BoosterType.STARTUP_ATTACK_AURA));
			Assert.Equal(3, PlayerParams.GetBoosterCount(BoosterType.STARTUP_KILL_ENEMIES));
			// The retried level applies exactly the two checked boosters, in this order, at the
			// aura booster's apply time.
			Assert.Equal(new[] { BoosterType.STARTUP_ADDITIONAL_MOVES, BoosterType.STARTUP_ATTACK_AURA }, LevelData.GetCurrent.GetBoostersByApplyTime(StartupBoosterBase.GetApplyTimeByType(BoosterType.STARTUP_ATTACK_AURA)));
			// The retry costs one life.
			Assert.Equal(lives - 1, PlayerParams.Energie);
			Assert.Empty(Engine.Exceptions);
		}

		// As GameController offers it when the last wave is lost, its handler dropped once the wave is bought.
		static ContinueDialog OfferExtraWave(System.Action accepted)
		{
			var dialog = DialogsController.CreateContinueDialog();
			dialog.InitializeWithData(new ContinueDialogData());
			dialog.Show();
			// Declared as null first so that the lambda can refer to itself when it removes the
			// handler.
			System.Action onAccepted = null;
			onAccepted = () =>
			{
				// The handler is removed before accepted runs, so a later click on this dialog is
				// not counted again.
				dialog.Accepted -= onAccepted;
				accepted();
			};
			dialog.Accepted += onAccepted;
			Engine.Step(30);
			return dialog;
		}

		[Fact]
		public void ExtraWaveIsFreeTheFirstTimeThenCostsCoinsAndWithTooFewOpensTheShop()
		{
			StartLevel(12, 11);
			int coins = PlayerParams.Coins, accepted = 0;
			ContinueDialog dialog = OfferExtraWave(() => accepted++);
			// The first offer is free: FreeText shows, the coins stay the same and the wave
			// tutorial is marked complete.
			Assert.True(Find(dialog, "Panel/PlayButton/FreeText").activeSelf);
			Click(dialog, "Panel/PlayButton");
			Assert.Equal(1, accepted);
			Assert.Equal(coins, PlayerParams.Coins);
			Assert.True(PlayerParams.WaveTutorialComplete);

			dialog = OfferExtraWave(() => accepted++);
			// From the second offer on, the wave costs 15 coins.
			Assert.Equal("15", Find(dialog, "Panel/PlayButton/Price/PriceText").GetComponent<Text>().text);
			Click(dialog, "Panel/PlayButton");
			Assert.Equal(2, accepted);
			Assert.Equal(coins - 15, PlayerParams.Coins);

			// Subtracting Coins minus 10 leaves exactly 10 coins, fewer than the 15 needed.
			PlayerParams.SubstractCoins(PlayerParams.Coins - 10);
			dialog = OfferExtraWave(() => accepted++);
			Click(dialog, "Panel/PlayButton");
			// accepted stays at 2, because with too few coins the click opens the shop and leaves
			// the continue dialog showing.
			Assert.Equal(2, accepted);
			Assert.Equal(10, PlayerParams.Coins);
			Assert.NotNull(Shown<ShopDialog>());
			Assert.True(dialog.Visible);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
