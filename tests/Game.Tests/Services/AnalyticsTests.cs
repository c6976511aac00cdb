using System.Linq;
using Game.Analytics;
using Game.Base;
using Game.UI.Dialogs;
using Map;
using UnityEngine;
using Xunit;

namespace Services
{
	// M20: game events reach the analytics observers every sender registers (ObserversRegisterer): tracked with
	// Exponea, and the player's counters saved.
	public class AnalyticsTests : ServicesTest
	{
		[Fact]
		public void RealMoneyPurchaseIsTrackedWithItsPriceAndCountedForTheNextStart()
		{
			StartToMap(5);
			PluginManager.TestSetInappPrice(ShopManager.THREE_LIVES_FOREVER_PRODUCT, "2.99", "USD");
			PluginManager.TestSetPurchaseSucceeds(ShopManager.THREE_LIVES_FOREVER_PRODUCT);

			Click(MapScene.HeartsPlusButton, "");
			Click(Shown<AskLivesDialog>(), "Panel/BuyLifesForeverButton");

			Assert.Contains(Exponea.TrackedEvents, tracked => tracked.Key == "shop_item_clicked");
			var payment = Exponea.TrackedEvents.Single(tracked => tracked.Key == "payment").Value;
			Assert.Equal(ShopManager.THREE_LIVES_FOREVER_PRODUCT, payment["productId"]);
			Assert.Equal("USD", payment["currency"]);
			// GAPS 6: the price in the user's currency is read as a float.
			Assert.Equal(2.99f.ToString(), payment["gross_amount"]);

			float price = ShopManager.Instance.ThreeLifesForeverPrice;
			Engine.Reset();
			ResetGameStatics();
			Assert.Equal(1, ParamsStorage.Instance.GetIntParamValue(ParamsStorage.StoredParamType.TOTAL_PAYMENTS));
			Assert.Equal(price, ParamsStorage.Instance.GetFloatParamValue(ParamsStorage.StoredParamType.TOTAL_USD_SPENT));
			Assert.True(ParamsStorage.Instance.GetBoolParamValue(ParamsStorage.StoredParamType.USER_PAYER));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
