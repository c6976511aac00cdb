/*
 * Shows the purchasable packs for one booster type. InitializeWithData picks the icon for the
 * type, fills the inspector-assigned pack slots from the data in order, and hides the slots that
 * are not needed. Clicking a slot buys through ShopManager; on success it raises BoosterPurchased
 * and closes. While the booster tutorial is active, the first slot shows the free label, the next
 * purchase is marked free, and hiding the dialog completes the tutorial step. Click listeners are
 * added on each initialization and removed only in Reset.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using SmartLocalization;

using Game.Base;
using Game.Base.Boosters;
using Game.Base.Configs;

namespace Game.UI.Dialogs
{
    public class BoosterShopDialog : DialogBase<BoosterShopDialogData>
    {
		/// <summary>
		/// One pack slot laid out in the scene and wired in the inspector.
		/// </summary>
		[Serializable]
		public struct BoosterPack
		{
			public Button packParentButton;
			public Text priceText;
			public Text countText;
			public Image icon;
			public Image saleImage;
		}

		[SerializeField]
		private Text boosterNameText;
		[SerializeField]
		private Text boosterDescriptionText;
		[SerializeField]
		private Sprite trainingBoosterIcon;
		[SerializeField]
		private Sprite coloringBoosterIcon;
		[SerializeField]
		private Sprite unionBoosterIcon;
		[SerializeField]
		private Sprite cleanseBoosterIcon;
		[SerializeField]
		private Sprite lightingBoosterIcon;
		[SerializeField]
		private Sprite meteorsBoosterIcon;
		[SerializeField]
		private Sprite freezeBoosterIcon;
		[SerializeField]
		private Sprite stunBoosterIcon;
		[SerializeField]
		private Sprite startupAdditionalMovesBoosterIcon;
		[SerializeField]
		private Sprite startupAttackAuraBoosterIcon;
		[SerializeField]
		private Sprite startupKillEnemiesBoosterIcon;
		[SerializeField]
		private BoosterPack[] boosterPacks;
		[SerializeField]
		private Text freeText;

		/// <summary>
		/// Remembered here so PackButtonClicked can pass the booster type on to the shop.
		/// </summary>
		private BoosterType boosterType;
		public event Action BoosterPurchased;

		/// <summary>
		/// The first slot's price label text is captured once, before any label is overwritten, and
		/// is then used as a string.Format template for every slot. The label therefore needs a {0}
		/// placeholder in the scene.
		/// </summary>
		private string priceString;

        public override void InitializeWithData(BoosterShopDialogData dialogData)
        {
            base.InitializeWithData(dialogData);

            Sprite boosterIcon = null;
            boosterType = dialogData.boosterType;
			// Types that are not listed leave boosterIcon null, so the slot icons get no sprite.
			switch (dialogData.boosterType)
            {
                case BoosterType.TRAINING:
                    boosterIcon = trainingBoosterIcon;
                    break;
                case BoosterType.COLORING:
                    boosterIcon = coloringBoosterIcon;
                    break;
                case BoosterType.UNION:
                    boosterIcon = unionBoosterIcon;
                    break;
                case BoosterType.LIGHTING:
                    boosterIcon = lightingBoosterIcon;
                    break;
                case BoosterType.METEORS:
                    boosterIcon = meteorsBoosterIcon;
                    break;
                case BoosterType.FREEZE:
                    boosterIcon = freezeBoosterIcon;
                    break;
                case BoosterType.STUN:
                    boosterIcon = stunBoosterIcon;
                    break;
                case BoosterType.CLEANSE:
                    boosterIcon = cleanseBoosterIcon;
                    break;
                case BoosterType.STARTUP_ADDITIONAL_MOVES:
                    boosterIcon = startupAdditionalMovesBoosterIcon;
                    break;
                case BoosterType.STARTUP_ATTACK_AURA:
                    boosterIcon = startupAttackAuraBoosterIcon;
                    break;
                case BoosterType.STARTUP_KILL_ENEMIES:
                    boosterIcon = startupKillEnemiesBoosterIcon;
                    break;
                default:
                    break;
            }

            boosterNameText.text = LanguageManager.Instance.GetTextValue(BoosterBase<EnemyFieldBooster>.GetBoosterDescriptionKey(dialogData.boosterType));
            boosterDescriptionText.text = LanguageManager.Instance.GetTextValue(BoosterBase<EnemyFieldBooster>.GetBoosterNameKey(dialogData.boosterType));

            for (int i = 0; i < boosterPacks.Length; i++)
			{
                // Slots beyond the number of packs are hidden, and packs beyond the number of
                // slots are ignored.
                if (i < dialogData.packs.Length)
                {
                    if (priceString == null) 
					{
						priceString = boosterPacks[i].priceText.text;
					}

                    // The id is copied into a local so that each lambda captures its own pack's id
                    // rather than the loop variable.
                    int packId = dialogData.packs[i].shopId;
					boosterPacks[i].packParentButton.gameObject.SetActive(true);

					boosterPacks[i].icon.sprite = boosterIcon;
					boosterPacks[i].priceText.text = string.Format(priceString, dialogData.packs[i].price.ToString());
					boosterPacks[i].countText.text = "x" + dialogData.packs[i].count.ToString();
					boosterPacks[i].packParentButton.onClick.AddListener(() => PackButtonClicked(packId));
					boosterPacks[i].saleImage.gameObject.SetActive(dialogData.packs[i].sale);

					// Only slot 0 switches between free and priced display; freeText is one shared
					// label, not one per slot. In normal mode, slot 0's price and sale image are
					// shown and the free label is hidden.
					if(i == 0)
					{
	                    if(TutorialMain.Instance.BoosterTutorialActive)
	                    {
		                    boosterPacks[i].priceText.gameObject.SetActive(false);
		                    boosterPacks[i].saleImage.gameObject.SetActive(false);
		                    freeText.gameObject.SetActive(true);
	                    }
	                    else
	                    {
		                    boosterPacks[i].priceText.gameObject.SetActive(true);
		                    boosterPacks[i].saleImage.gameObject.SetActive(true);
		                    freeText.gameObject.SetActive(false);
	                    }
					}
				}

				else
				{
					boosterPacks[i].packParentButton.gameObject.SetActive(false);
				}
			}

            if (TutorialMain.Instance.BoosterTutorialActive)
			{
                // Marks the next purchase as free while the tutorial is running, to match the free
                // label shown on the first slot.
                ShopManager.Instance.SetNextPurchaseForFree();	
			}
        }

        /// <summary>
        /// Removes the click listeners and every BoosterPurchased subscriber, so the next
        /// InitializeWithData starts without stacked handlers.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            for(int i = 0; i < boosterPacks.Length; i++)
			{
			    boosterPacks[i].packParentButton.onClick.RemoveAllListeners();
			}
            BoosterPurchased = null;
        }

        void PackButtonClicked(int packId)
        {
            // On success the event is raised before Close, so subscribers run while the dialog is
            // still open.
            ShopManager.Instance.BuyBoosterPack(packId, boosterType, () => { if (BoosterPurchased != null) { BoosterPurchased(); } Close(true); });
        }

        /// <summary>
        /// The tutorial step completes whenever the dialog hides during the tutorial, whether or
        /// not anything was bought.
        /// </summary>
        protected override void OnDialogHidden(bool accepted)
        {
            base.OnDialogHidden(accepted);
            if (TutorialMain.Instance.BoosterTutorialActive)
            {
                TutorialMain.Instance.CompleteStep();
            }
        }
    }
}
