/*
 * Buys the shop's featured pack from the map's shop button, first with the store purchase left to
 * fail and then with it set to succeed through PluginManager, checking coins and training boosters
 * each time.
 */
using Game.Base.Boosters;
using Game.Base.Configs;
using Game.UI.Dialogs;
using Map;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Meta
{
	// M5: the shop from the map's shop button; its packs are sold for real money.
	public class ShopTests : MetaTest
	{
		[Fact]
		public void RealMoneyPackStaysUnpaidUntilTheStorePaysItThenAddsItsCoinsAndBoosters()
		{
			StartToMap(12);
			int coins = PlayerParams.Coins;
			int training = PlayerParams.GetBoosterCount(BoosterType.TRAINING);
			Click(MapScene.ShopButton, "");
			ShopDialog shop = Shown<ShopDialog>();
			Assert.NotNull(shop);

			Click(shop, "Panel/BaseView/FeaturedPack/BuyButton");
			YesNoDialog failed = Shown<YesNoDialog>();
			// A failed purchase shows the localized shop_purchase_fail text and pays nothing.
			Assert.Equal(LanguageManager.Instance.GetTextValue("shop_purchase_fail"), failed.GetComponentInChildren<Text>().text);
			Assert.Equal(coins, PlayerParams.Coins);
			Click(failed, "Panel/Buttons/CancelButton");

			// Once the starter_bundle product is set to succeed, the same click adds 500 coins and
			// two training boosters.
			PluginManager.TestSetPurchaseSucceeds("starter_bundle");
			Click(shop, "Panel/BaseView/FeaturedPack/BuyButton");
			Assert.Equal(coins + 500, PlayerParams.Coins);
			Assert.Equal(training + 2, PlayerParams.GetBoosterCount(BoosterType.TRAINING));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
