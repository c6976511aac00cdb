/*
 * Covers startup boosters on the level dialog and in-level boosters in the gameplay scene, both of
 * which open the booster shop when their count is zero. A booster still locked at the player's
 * level only shows a hint or a lock. Coins and stock are set before the map starts, and a restart
 * checks what the purchase saved.
 */
using Game.Base.Boosters;
using Game.Base.Configs;
using Game.UI.Dialogs;
using Gameplay;
using Map;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Meta
{
	// M6: the booster shop the level dialog's startup booster opens when none is left; boosters lock by level.
	public class BoosterShopTests : MetaTest
	{
		[Fact]
		public void EmptyBoosterOpensItsShopWhichSellsAPackForCoinsWhileALockedOneOnlyHints()
		{
			// Subtracting the whole count empties the aura booster, so its click opens the shop.
			PlayerParams.SubstractBooster(BoosterType.STARTUP_ATTACK_AURA, PlayerParams.GetBoosterCount(BoosterType.STARTUP_ATTACK_AURA));
			PlayerParams.AddCoins(300);
			StartToMap(11);
			Click(MapSteps.LevelItem(11), "");
			OpenLevelDialog levelDialog = Shown<OpenLevelDialog>();

			Click(levelDialog, "Panel/Boosters/BoosterKill");
			// At level 11 the kill booster is locked: its click shows the unlock hint and no shop.
			Assert.True(Find(levelDialog, "Panel/Boosters/BoosterKill/UnlockHint").activeSelf);
			Assert.Null(Shown<BoosterShopDialog>());

			Click(levelDialog, "Panel/Boosters/BoosterAura");
			BoosterShopDialog shop = Shown<BoosterShopDialog>();
			// Pack2 brings the aura count to 3 and closes the shop.
			Click(shop, "Panel/Packs/Pack2");
			Assert.Null(Shown<BoosterShopDialog>());
			Assert.Equal("3", Find(levelDialog, "Panel/Boosters/BoosterAura/CountText").GetComponent<Text>().text);
			int coins = PlayerParams.Coins;

			Restart();
			Assert.Equal(3, PlayerParams.GetBoosterCount(BoosterType.STARTUP_ATTACK_AURA));
			// The coins read before the restart and after it must both be 130, so the purchase was
			// saved.
			Assert.Equal(130, coins);
			Assert.Equal(130, PlayerParams.Coins);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void InALevelABoosterWithNoneLeftOpensItsShopToRestockAndOneUnlockedLaterShowsItsLock()
		{
			PlayerParams.SubstractBooster(BoosterType.TRAINING, PlayerParams.GetBoosterCount(BoosterType.TRAINING));
			StartLevel(11, 11);
			// At level 11 the union booster is still locked while training is open.
			Assert.True(Find(GameplayScene.Boosters[BoosterType.UNION], "Lock").activeSelf);
			Assert.False(Find(GameplayScene.Boosters[BoosterType.TRAINING], "Lock").activeSelf);
			int coins = PlayerParams.Coins;

			Click(GameplayScene.Boosters[BoosterType.TRAINING], "");
			// The first pack costs 100 coins and gives one training booster, which the count text
			// shows at once.
			Click(Shown<BoosterShopDialog>(), "Panel/Packs/Button_buy_first_pack");
			Assert.Equal(1, PlayerParams.GetBoosterCount(BoosterType.TRAINING));
			Assert.Equal(coins - 100, PlayerParams.Coins);
			Assert.Equal("1", Find(GameplayScene.Boosters[BoosterType.TRAINING], "Count/CountText").GetComponent<Text>().text);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
