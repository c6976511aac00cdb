/*
 * Shows the player's coin count and keeps it current through PlayerParams.CoinsCountChanged. The
 * handler is added in Awake and removed in OnDestroy. The optional plus button opens a shop dialog
 * filled with four pack lists from ShopManager.
 */
namespace Game.UI.Menu {
	using Game.Base.Configs;
	using Game.Base;
	using Game.UI.Dialogs;
	using UnityEngine;
	using UnityEngine.UI;

	public class CoinsCounter : MonoBehaviour {
		[SerializeField]
		private Button plusButton;
		[SerializeField]
		private Text countText;

		private void Awake() {
			// The plus button is optional; without it the counter only displays coins.
			if (plusButton) {
				plusButton.onClick.AddListener(PlusButtonClicked);
			}

			countText.text = PlayerParams.Coins.ToString();
			PlayerParams.CoinsCountChanged += OnCoinsCountChanged;
		}

		private void OnCoinsCountChanged() {
			countText.text = PlayerParams.Coins.ToString();
		}

		private void PlusButtonClicked() {
			ShopDialog shopDialog = DialogsController.CreateShopDialog();
			// Data is passed in before Show, so the dialog opens already filled with featured
			// boosters, featured coins, booster packs and coin packs.
			shopDialog.InitializeWithData(
				new ShopDialogData(
					ShopManager.Instance.GetFeaturedBoosterPacks()
					, ShopManager.Instance.GetFeaturedCoinsPacks()
					, ShopManager.Instance.GetShopBoostersPacks()
					, ShopManager.Instance.GetCoinsPacks()));
			shopDialog.Show();
		}

		private void OnDestroy() {
			// Removes the static event handler so a destroyed counter is no longer called.
			PlayerParams.CoinsCountChanged -= OnCoinsCountChanged;
		}
	}
}
