/*
 * Fills one shop pack card: writes its coin count, clones a template row for each booster in the
 * pack with an icon picked by purchase type, shows at most six rows, and localizes the pack name.
 * The price comes from ShopManager in the user's currency. When the pack has a sale amount, the
 * card derives and shows a pre-sale price and a percent badge in place of the plain price. If
 * store purchases are not ready when Init runs, a price refresh is queued on ShopManager's
 * re-initialization event. Callers attach the buy action with AddClickListener and clear it with
 * Reset.
 */
using System;
using System.Collections;
using Game.Base;
using Game.Base.Configs;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class ShopPackView : MonoBehaviour
    {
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

        [Space]
        [SerializeField]
        private Sprite startupAdditionalMovesBoosterIcon;

        [SerializeField]
        private Sprite startupAttackAuraBoosterIcon;

        [SerializeField]
        private Sprite startupKillEnemiesBoosterIcon;

        /// <summary>
        /// Template row that Init clones for each non-coin purchase; it is hidden afterwards and
        /// its parent holds the clones.
        /// </summary>
        [Space]
        [SerializeField]
        private ShopPurchaseView initialPurchase;

        [SerializeField]
        private Button packPurchaseButton;

        [SerializeField]
        private Text priceText;

        [SerializeField]
        private Text priceBeforeSaleText;

        [SerializeField]
        private Text salePriceText;

        [SerializeField]
        private Text salePercentText;

        [SerializeField]
        private Text coinsCountText;

        [SerializeField]
        private RectTransform packImageParent;

        [SerializeField]
        private Text bundleName;

        /// <summary>
        /// Read in Awake; ShineCoroutine needs it to fire the shine trigger.
        /// </summary>
        private Animator animator;

        private const string SHINE_TRIGGER_NAME = "Shine";

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        private void OnEnable()
        {
        }

        /// <summary>
        /// Moves the given image under packImageParent, activates it, and centers it on the
        /// parent's anchor point.
        /// </summary>
        public void SetImage(RectTransform image)
        {
            image.transform.SetParent(packImageParent);
            image.gameObject.SetActive(true);
            image.anchoredPosition = Vector2.zero;
        }

        public void Init(ShopDialogData.Pack packData)
        {
            // Prices read now may be unavailable, so a refresh runs again once purchases
            // re-initialize. The lambda keeps packData and this view alive for as long as it stays
            // subscribed.
            if (!ShopManager.Instance.PurchasesInitialized)
            {
                ShopManager.Instance.PurchasesReInitializedAfterFail += () => { UpdatePrice(packData); };
            }

            for (var i = 0; i < packData.purchases.Length; i++)
            {
                var purchase = packData.purchases[i];

                // Coins are not listed as a row; their count goes to the dedicated text, and a
                // later coin entry overwrites an earlier one.
                if (purchase.purchaseType == ShopConfig.PurchaseType.COINS)
                {
                    coinsCountText.text = purchase.count.ToString();
                }
                else
                {
                    // Each clone is a child of the template's parent and takes the purchase's
                    // array index as its sibling index.
                    var purchaseView = Instantiate(initialPurchase);
                    var rectTransform = purchaseView.GetComponent<RectTransform>();
                    rectTransform.SetParent(initialPurchase.transform.parent);
                    rectTransform.localScale = Vector3.one;
                    rectTransform.SetSiblingIndex(i);

                    // Runs once per non-coin purchase with the same data, so a pack made only of
                    // coins never sets its price here.
                    UpdatePrice(packData);

                    purchaseView.Init(purchase.count, GetBoosterIcon(purchase.purchaseType));
                }
            }

            initialPurchase.gameObject.SetActive(false);
            var holder = initialPurchase.transform.parent;
            var activeItems = 0;
            // Starts at child index 1, so child 0 keeps its current state. Of the rest, the first
            // six are shown and every later one is hidden.
            for (int i = 1; i < holder.childCount; i++)
            {
                if (activeItems < 6)
                {
                    holder.GetChild(i).gameObject.SetActive(true);
                    activeItems++;
                }
                else
                {
                    holder.GetChild(i).gameObject.SetActive(false);
                }
            }

            bundleName.text = LanguageManager.Instance.GetTextValue(packData.packNameId);
        }

        /// <summary>
        /// Both price texts get the same "price code" string, with the price always formatted to
        /// two decimals.
        /// </summary>
        private void UpdatePrice(ShopDialogData.Pack packData)
        {
            float price = ShopManager.Instance.GetShopBoostersPackPriceInUserCurrencyByID(packData.shopId);
            string priceStr = price.ToString("0.00");

            priceText.text = string.Format("{0} {1}", priceStr, ShopManager.Instance.UserCurrencyShortCode());
            salePriceText.text = string.Format("{0} {1}", priceStr, ShopManager.Instance.UserCurrencyShortCode());
            if (packData.saleAmount > 0)
            {
                // The pre-sale price is rounded to a whole number. For example, price 4.99 with
                // saleAmount 50 gives 100*4.99/50 = 9.98, which rounds to 10 and is shown as
                // "10.00".
                int percentPrice = 100 - packData.saleAmount;
                float startPrice = Mathf.RoundToInt(100 * price / percentPrice);
                string startPriceString = startPrice.ToString("0.00");

                // Counts only the digits of both prices. At more than nine, the whole-number old
                // price drops its ".00". For example, 199.99 at 20% off gives 250, and "25000"
                // plus "19999" is 10 digits, so "250" is shown.
                if ((startPriceString + priceStr).Replace(".", string.Empty).Length > 9)
                {
                    startPriceString = startPriceString.Replace(".00", string.Empty);
                }

                // Shows the sale group and hides the plain price. Without a sale, neither is
                // toggled here, so both keep their prefab state.
                salePriceText.transform.parent.gameObject.SetActive(true);
                priceBeforeSaleText.text = startPriceString;
                priceText.gameObject.SetActive(false);
                salePercentText.text = string.Format("-{0}%", packData.saleAmount);
            }
        }

        public void AddClickListener(UnityEngine.Events.UnityAction listener)
        {
            packPurchaseButton.onClick.AddListener(listener);
        }

        /// <summary>
        /// Drops every click listener, including ones added outside AddClickListener. Unity also
        /// calls a method with this name when the component is reset in the editor.
        /// </summary>
        public void Reset()
        {
            packPurchaseButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Fires the shine trigger after two seconds, then every three seconds while this object is
        /// active itself. A parent being inactive does not end the loop.
        /// </summary>
        private IEnumerator ShineCoroutine()
        {
            yield return new WaitForSeconds(2f);
            animator.SetTrigger(SHINE_TRIGGER_NAME);
            while (gameObject.activeSelf)
            {
                yield return new WaitForSeconds(3f);
                animator.SetTrigger(SHINE_TRIGGER_NAME);
            }
        }

        /// <summary>
        /// Returns null for coins and logs an error, also returning null, for any type not listed.
        /// </summary>
        private Sprite GetBoosterIcon(ShopConfig.PurchaseType purchaseType)
        {
            Sprite spriteIcon = null;
            switch (purchaseType)
            {
                case ShopConfig.PurchaseType.COINS:
                    spriteIcon = null;
                    break;
                case ShopConfig.PurchaseType.TRAINING_BOOSTER:
                    spriteIcon = trainingBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.COLORING_BOOSTER:
                    spriteIcon = coloringBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.UNION_BOOSTER:
                    spriteIcon = unionBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.LIGHTING_BOOSTER:
                    spriteIcon = lightingBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.METEORS_BOOSTER:
                    spriteIcon = meteorsBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.FREEZE_BOOSTER:
                    spriteIcon = freezeBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.STUN_BOOSTER:
                    spriteIcon = stunBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.CLEANSE_BOOSTER:
                    spriteIcon = cleanseBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.ADDITIONAL_MOVES_STARTUP_BOOSTER:
                    spriteIcon = startupAdditionalMovesBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.ATTACK_AURA_STARTUP_BOOSTER:
                    spriteIcon = startupAttackAuraBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.KILL_ENEMIES_STARTUP_BOOSTER:
                    spriteIcon = startupKillEnemiesBoosterIcon;
                    break;
                default:
                    Debug.LogError("purchaseType " + purchaseType + " not implemented");
                    return null;
            }
            return spriteIcon;
        }
    }
}
