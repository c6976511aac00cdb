/*
 * A dialog offering more lives in three ways: asking Facebook friends, buying a refill through
 * ShopManager, or buying three extra maximum lives. FirstInitialize wires the button listeners,
 * while InitializeWithData refreshes the coin count, the prices and button states each time the
 * dialog is shown. Every successful path closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

using SmartLocalization;
using Game.Base;
using Facebook.Unity;

namespace Game.UI.Dialogs
{
	public class AskLivesDialog : DialogBase<AskLivesDialogData>
	{
		[SerializeField]
		Text coinsCountText;
		[SerializeField]
		Button askLivesButton;
		[SerializeField]
		CompoundButton buyOneLifeButton;
		[SerializeField]
		Button buyLifesForever;		
		[SerializeField]
		Image lightsImageButton1;
		[SerializeField]
		Image lightsImageButton2;
		[SerializeField]
		Text oneLifePriceText;
		[SerializeField]
		Text lifesForeverPriceText;
		[SerializeField]
		float lightsRotationSpeed;
		[SerializeField]
		Sprite buttonsForeverDisabledSprite;

		private const int ADD_LIFES_CNT = 3;

		/// <summary>
		/// Spins both light images around the z-axis; lightsRotationSpeed is in degrees per second
		/// because it is scaled by deltaTime.
		/// </summary>
		private void Update()
		{
			lightsImageButton1.transform.Rotate(Vector3.forward, lightsRotationSpeed * Time.deltaTime);
			lightsImageButton2.transform.Rotate(Vector3.forward, lightsRotationSpeed * Time.deltaTime);
		}

		public override void InitializeWithData(AskLivesDialogData dialogData)
		{
			base.InitializeWithData(dialogData);

			coinsCountText.text = Base.Configs.PlayerParams.Coins.ToString();
			oneLifePriceText.text = ShopManager.Instance.OneLifePrice.ToString();
			UpdatePrice();

			// Once max energy reaches 8, the forever offer is hidden here and in FirstInitialize,
			// and no code here shows it again.
			if (Base.Configs.PlayerParams.MaxEnergie >= 8)
			{
				buyLifesForever.gameObject.SetActive(false);
			}			

			// The refill button is greyed out while energy is already full.
			buyOneLifeButton.SetDisabled(Base.Configs.PlayerParams.Energie >= Base.Configs.PlayerParams.MaxEnergie);
		}

		void UpdatePrice()
		{
			// Formats the price with two decimals followed by the currency code, e.g. 2.99 and
			// then the code.
			lifesForeverPriceText.text = (string.Format("{0} {1}", ShopManager.Instance.ThreeLifesForeverPrice.ToString("0.00"), ShopManager.Instance.UserCurrencyShortCode()));
		}

		protected override void FirstInitialize()
		{
			base.FirstInitialize();
			askLivesButton.onClick.AddListener(OnAskLifesClicked);
			buyOneLifeButton.onClick.AddListener(OnAddLifesButtonClicked);

			if (Base.Configs.PlayerParams.MaxEnergie >= 8)
			{
				buyLifesForever.gameObject.SetActive(false);
			}
			else 
			{
				buyLifesForever.onClick.AddListener(OnAddLifesForeverClicked);
			}

			// If the store failed to initialize, UpdatePrice is subscribed so the forever price
			// label refreshes after a later re-initialization.
			if (!ShopManager.Instance.PurchasesInitialized)
			{
				ShopManager.Instance.PurchasesReInitializedAfterFail += UpdatePrice;
			}
		}

		/// <summary>
		/// Without a Facebook login, a connection dialog is shown instead, and its callback opens
		/// the friend selection once it succeeds.
		/// </summary>
		void OnAskLifesClicked()
		{
            if (FB.IsLoggedIn)
            {
                ShowFriendsSelectDialog();
            }
            else
            {
                NoConnectionToFBDialog fbDialog = DialogsController.CreateNoConnectionToFBDialog();
                NoConnectionToFBDialogData dialogData = new NoConnectionToFBDialogData(() => { ShowFriendsSelectDialog(); });
                fbDialog.InitializeWithData(dialogData);

                fbDialog.Show();
            }
        }

        /// <summary>
        /// This dialog is closed before the paywall help dialog is created and shown.
        /// </summary>
        void ShowFriendsSelectDialog()
        {
            Close(true);
            PaywallHelpListDialog paywallDialog = DialogsController.CreatePaywallHelpDialog();
            paywallDialog.InitializeWithData(new PaywallHelpListDialogData(false, new string[0]));

            paywallDialog.Show();
        }

        void OnAddLifesButtonClicked()
		{
		    // The dialog stays open when BuyMaxLives returns false.
		    if (ShopManager.Instance.BuyMaxLives())
		    {
		        Close(true);
		    }
		}

		void OnAddLifesForeverClicked()
		{
			// The callback runs only when ShopManager reports the purchase; it adds ADD_LIFES_CNT
			// (3) maximum lives and then closes.
			ShopManager.Instance.BuyThreeLifesForever(() => 
			{
				Base.Configs.PlayerParams.AddMaxLifes(ADD_LIFES_CNT);
				Close(true);
			});
		}
	}

	public class AskLivesDialogData : IDialogData
	{
	}
}
