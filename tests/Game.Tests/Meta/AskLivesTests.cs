/*
 * Opens the ask-lives dialog from the map's hearts plus button and clicks its buttons, with store
 * prices and purchase results set through the PluginManager test setters. Each test restarts the
 * game at the end to show that the lives, coins or max lives it bought were saved.
 */
using System.Linq;
using Game.Base;
using Game.Base.Configs;
using Game.UI.Dialogs;
using Map;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Meta
{
	// M8: lives now from the hearts' plus button: a refill for coins, "+3 lives forever" for real money, friends.
	public class AskLivesTests : MetaTest
	{
		[Fact]
		public void RefillForCoinsWhileForeverStaysUnpaidAndAskingFriendsWantsFacebook()
		{
			StartToMap(12);
			// Three lives are used up so the refill has something to fill.
			for (int i = 0; i < 3; i++)
				PlayerParams.ConsumeEnergie();
			int coins = PlayerParams.Coins;
			Click(MapScene.HeartsPlusButton, "");
			AskLivesDialog dialog = Shown<AskLivesDialog>();
			Assert.Equal(coins.ToString(), Find(dialog, "Panel/CoinsCountText").GetComponent<Text>().text);

			// With no purchase set to succeed, the forever button leaves max lives at 5 and a
			// yes/no dialog appears, which is cancelled.
			Click(dialog, "Panel/BuyLifesForeverButton");
			Assert.Equal(5, PlayerParams.MaxEnergie);
			Click(Shown<YesNoDialog>(), "Panel/Buttons/CancelButton");

			// Asking friends while not logged in to Facebook shows the no-connection dialog.
			Click(dialog, "Panel/AskLivesButton");
			NoConnectionToFBDialog facebook = Shown<NoConnectionToFBDialog>();
			Assert.NotNull(facebook);
			Click(facebook, "Panel/DismissButton");

			// The refill costs 15 coins, fills the lives to 5 and closes the dialog.
			Click(dialog, "Panel/BuyOneLifeButton");
			Assert.Equal(5, PlayerParams.Energie);
			Assert.Equal(coins - 15, PlayerParams.Coins);
			Assert.Null(Shown<AskLivesDialog>());
			Assert.Equal("5", MapScene.HeartsNumberText.text);
			Restart();
			Assert.Equal(5, PlayerParams.Energie);
			Assert.Equal(coins - 15, PlayerParams.Coins);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ForeverPaidByTheStoreRaisesMaxLivesByThreeForGoodAndTracksThePaymentAtItsPrice()
		{
			StartToMap(12);
			// The price is set as 2.99 with the currency USD, and the button shows the two joined
			// by a space.
			PluginManager.TestSetInappPrice(ShopManager.THREE_LIVES_FOREVER_PRODUCT, "2.99", "USD");
			PluginManager.TestSetPurchaseSucceeds(ShopManager.THREE_LIVES_FOREVER_PRODUCT);
			Click(MapScene.HeartsPlusButton, "");
			AskLivesDialog dialog = Shown<AskLivesDialog>();
			Assert.Equal("2.99 USD", Find(dialog, "Panel/BuyLifesForeverButton/PriceText").GetComponent<Text>().text);

			Click(dialog, "Panel/BuyLifesForeverButton");
			// The paid purchase raises max lives from 5 to 8, and the hearts text follows.
			Assert.Equal(8, PlayerParams.MaxEnergie);
			Assert.Equal("8", MapScene.HeartsNumberText.text);
			// The last payment event tracked carries the store price as its gross amount.
			Assert.Equal("2.99", Exponea.TrackedEvents.Last(tracked => tracked.Key == "payment").Value["gross_amount"]);
			Restart();
			Assert.Equal(8, PlayerParams.MaxEnergie);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
