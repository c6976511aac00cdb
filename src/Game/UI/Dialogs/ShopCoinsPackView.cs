/*
 * Displays one shop coin pack, with its count, price in the user's currency and image, and relays
 * clicks from its button.
 */
using Game.Base;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
	public class ShopCoinsPackView : MonoBehaviour
	{
		[SerializeField]
		private Button packParentButton;

		[SerializeField]
		private Text priceText;

		[SerializeField]
		private Text countText;

		[SerializeField]
		private Image packImage;

		public void Init(ShopDialogData.Pack coinsPack, Sprite packSprite)
		{
			// If purchases are not initialised yet, the price is refreshed again once they
			// reinitialise after a failure.
			if (!ShopManager.Instance.PurchasesInitialized)
			{
				ShopManager.Instance.PurchasesReInitializedAfterFail += delegate
				{
					this.UpdatePrice(coinsPack);
				};
			}
			// The count is taken from the first purchase, and a null or empty list leaves the view
			// unchanged.
			if (coinsPack.purchases != null && coinsPack.purchases.Length > 0)
			{
				this.countText.text = coinsPack.purchases[0].count.ToString();
				this.UpdatePrice(coinsPack);
				this.packImage.sprite = packSprite;
			}
		}

		private void UpdatePrice(ShopDialogData.Pack coinsPack)
		{
			// The price is formatted to two decimals, followed by the currency code; for example,
			// 1.5 in USD gives "1.50 USD".
			this.priceText.text = string.Format("{0} {1}", ShopManager.Instance.GetShopCoinsPackPriceInUserCurrencyByID(coinsPack.shopId).ToString("0.00"), ShopManager.Instance.UserCurrencyShortCode());
		}

		public void AddClickListener(UnityAction listener)
		{
			this.packParentButton.onClick.AddListener(listener);
		}

		/// <summary>
		/// Removes every click listener, including ones added other than through AddClickListener.
		/// </summary>
		public void Reset()
		{
			this.packParentButton.onClick.RemoveAllListeners();
		}
	}
}
