/*
 * Builds the shop dialog from a ShopDialogData snapshot and sends each pack click to a ShopManager
 * purchase call. InitializeWithData stores the data and returns the dialog to its base view.
 * FirstInitialize then binds the two featured pack views and the fixed featured coin views. It
 * also clones a template view for every booster pack and every coin pack, places the clones right
 * after their template, and hides the template. The show-more button swaps the base view for the
 * extended one, and analytics observers registered on the dialog hear SHOP_OPENED each time it is
 * shown.
 */
using System.Collections.Generic;
using Game.Analytics;
using Game.Base;
using Game.Base.Configs;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class ShopDialog : DialogBase<ShopDialogData>, IAnalyticsEventSender
    {
        [SerializeField] ShopPackView featuredPack;
        [SerializeField] ShopPackView featuredPack2;
        [SerializeField] ShopCoinsPackView[] featuredCoinsPacks;
        [SerializeField] Button showMoreButton;
        [SerializeField] RectTransform baseView;
        [SerializeField] RectTransform extendedView;
        [SerializeField] ShopPackView initialShopPack;
        [SerializeField] ShopCoinsPackView initialShopCoinsView;
        /// <summary>
        /// Indexed in step with dialogData.boostersPacks, so it needs at least as many entries as
        /// there are booster packs.
        /// </summary>
        [SerializeField] RectTransform[] packImages;
        /// <summary>
        /// Shared by the featured coin views, whose index is clamped, and the cloned coin views,
        /// whose index is not, so it needs at least one sprite per coin pack.
        /// </summary>
        [SerializeField] Sprite[] coinsPackImages;

        private ShopDialogData dialogData;
        /// <summary>
        /// Filled one at a time by RegisterEventsObserver and emptied all at once by
        /// RemoveEventsObserver.
        /// </summary>
        private List<IAnalyticsObserver> analyticsObservers = new List<IAnalyticsObserver>();

        public override void InitializeWithData(ShopDialogData dialogData)
        {
            // Stored before the base call so the data is already in place if base initialization
            // leads into FirstInitialize, which reads this field.
            this.dialogData = dialogData;
            base.InitializeWithData(dialogData);
            // Every initialization returns the dialog to the base view, undoing an earlier
            // ShowMore.
            baseView.gameObject.SetActive(true);
            extendedView.gameObject.SetActive(false);
        }

        protected override void FirstInitialize()
        {
            base.FirstInitialize();

            ObserversRegisterer.RegisterAnalyticsEventSenders(this);

            // Requires featuredPacks to hold at least two entries, since indexes 0 and 1 are bound
            // to the two fixed featured views.
            featuredPack.Init(dialogData.featuredPacks[0]);
            featuredPack.AddClickListener(() => { FeaturedBoosterPackClicked(dialogData.featuredPacks[0].shopId); });

            featuredPack2.Init(dialogData.featuredPacks[1]);
            featuredPack2.AddClickListener(() => { FeaturedBoosterPackClicked(dialogData.featuredPacks[1].shopId); });

            // The loop bound is the data length, so the serialized featuredCoinsPacks view array
            // must be at least that long.
            for (int i = 0; i < dialogData.featuredCoinsPacks.Length; i++)
            {
                // Clamping reuses the last sprite when there are more featured coin packs than
                // sprites: with 2 sprites and 3 packs the indices are 0, 1, 1. coinsPackImages
                // must not be empty.
                featuredCoinsPacks[i].Init(dialogData.featuredCoinsPacks[i], coinsPackImages[Mathf.Clamp(i, 0, coinsPackImages.Length - 1)]);

                // A C# for loop shares one variable i across iterations, so copying it gives each
                // lambda its own index. Without the copy, every lambda would read i after the
                // loop, when it equals Length.
                int ind = i;
                featuredCoinsPacks[i].AddClickListener(() => { FeaturedCoinsPackClicked(dialogData.featuredCoinsPacks[ind].shopId); });
            }

            // Clones are inserted directly after the template in data order: a template at sibling
            // index 2 gives clones at 3, 4 and 5.
            int siblingIndex = initialShopPack.transform.GetSiblingIndex();
            
            for (int i = 0; i < dialogData.boostersPacks.Length; i++)
            {
                // Incremented before use so the first clone lands right after the template instead
                // of taking the template's slot.
                siblingIndex++;
                
                int ind = i;
                var pack = Instantiate(initialShopPack);
                // SetParent keeps the world transform by default, which can change the clone's
                // local scale, so the scale is reset to one below.
                pack.GetComponent<RectTransform>().SetParent(initialShopPack.transform.parent);
                pack.Init(dialogData.boostersPacks[i]);
                pack.AddClickListener(() => { BoosterPackClicked(dialogData.boostersPacks[ind].shopId); });
                pack.transform.localScale = Vector3.one;
                
                pack.SetImage(packImages[i]);
                
                pack.transform.SetSiblingIndex(siblingIndex);
            }

            // The template is hidden only after cloning, since Instantiate copies its active state
            // to each clone.
            initialShopPack.gameObject.SetActive(false);
            
            int siblingCoinsIndex = initialShopCoinsView.transform.GetSiblingIndex();

            for (int i = 0; i < dialogData.coinsPacks.Length; i++)
            {
                siblingCoinsIndex++;
                
                int ind = i;
                var coinsPack = Instantiate(initialShopCoinsView);
                coinsPack.GetComponent<RectTransform>().SetParent(initialShopCoinsView.transform.parent);
                
                // Unlike the featured loop, this index is not clamped, so coinsPackImages needs
                // one sprite per coin pack.
                coinsPack.Init(dialogData.coinsPacks[i], coinsPackImages[i]);
                coinsPack.AddClickListener(() => { CoinsPackClicked(dialogData.coinsPacks[ind].shopId); });
                coinsPack.transform.localScale = Vector3.one;
                
                coinsPack.transform.SetSiblingIndex(siblingCoinsIndex);
            }

            showMoreButton.onClick.AddListener(ShowMore);
            
            // Hidden after all coin clones exist, for the same reason as the booster template.
            initialShopCoinsView.gameObject.SetActive(false);
        }

        protected override void Reset()
        {
            base.Reset();
        }

        protected override void OnShown()
        {
            base.OnShown();
            // Sent on every show to each observer registered at that moment.
            NotifyObservers(AnalyticsEvent.SHOP_OPENED);
        }

        /// <summary>
        /// A one-way switch; only the next InitializeWithData restores the base view.
        /// </summary>
        private void ShowMore()
        {
            baseView.gameObject.SetActive(false);
            extendedView.gameObject.SetActive(true);
        }

        /// <summary>
        /// Each click handler passes the pack's shopId, which is its config dictionary key, to the
        /// matching ShopManager purchase method.
        /// </summary>
        private void BoosterPackClicked(int packId)
        {
            ShopManager.Instance.BuyShopBoosterPack(packId);
        }

        private void CoinsPackClicked(int packId)
        {
            ShopManager.Instance.BuyShopCoins(packId);
        }

        private void FeaturedBoosterPackClicked(int packId)
        {
            ShopManager.Instance.BuyFeaturedBoosterPack(packId);
        }

        private void FeaturedCoinsPackClicked(int packId)
        {
            ShopManager.Instance.BuyFeaturedCoinsPack(packId);
        }

        #region IAnalyticsEventSender realisation

        public void RegisterEventsObserver(IAnalyticsObserver observer)
        {
            analyticsObservers.Add(observer);
        }

        /// <summary>
        /// Drops every observer at once, whatever registered it.
        /// </summary>
        public void RemoveEventsObserver()
        {
            analyticsObservers.Clear();
        }

        /// <summary>
        /// Calls observers in registration order and passes eventParams through unchanged,
        /// including null.
        /// </summary>
        public void NotifyObservers(AnalyticsEvent eventType, Dictionary<AnalyticsEventParam, object> eventParams = null)
        {
            for (int i = 0; i < analyticsObservers.Count; i++)
            {
                analyticsObservers[i].OnNotify(eventType, eventParams);
            }
        }

        #endregion
    }
    
    /// <summary>
    /// View model built once in the constructor: four readonly arrays converted from config
    /// dictionaries, with each Pack taking its dictionary key as shopId.
    /// </summary>
    public class ShopDialogData : IDialogData
    {
        public readonly Pack[] featuredPacks;
        public readonly Pack[] featuredCoinsPacks;
        public readonly Pack[] boostersPacks;
        public readonly Pack[] coinsPacks;

        public ShopDialogData(SerializableDictionary<int, ShopConfig.Pack> featuredPacks,
            SerializableDictionary<int, ShopConfig.Pack> featuredCoinsPurchases,
            SerializableDictionary<int, ShopConfig.Pack> boostersPacks, SerializableDictionary<int, ShopConfig.Pack> coinsPacks)
        {
            // Each array is sized from its dictionary's Count and filled in the dictionary's
            // enumeration order, which becomes the order the packs are shown in.
            this.featuredPacks = new Pack[featuredPacks.Count];
            int l = 0;
            foreach (KeyValuePair<int, ShopConfig.Pack> pack in featuredPacks)
            {
                Purchase[] purchases = new Purchase[pack.Value.purchases.Length];
                for (int j = 0; j < purchases.Length; j++)
                {
                    ShopConfig.Purchase purchase = pack.Value.purchases[j];
                    purchases[j] = new Purchase(purchase.purchaseType, purchase.count);
                }

                // Featured, booster and coin packs get a coin price of 0; only featured coin packs
                // take priceInCoins from config.
                this.featuredPacks[l] = new Pack(purchases, 0, pack.Key, pack.Value.bundleNameId, pack.Value.saleAmount);
                l++;
            }
            
            featuredCoinsPacks = new Pack[featuredCoinsPurchases.Count];
            int coinsPacks2 = 0;
            foreach (KeyValuePair<int, ShopConfig.Pack> featuredCoinsPack in featuredCoinsPurchases)
            {
                ShopConfig.Pack featuredPack = featuredCoinsPack.Value;

                // Only the first purchase of each featured coins pack is kept, so each of those
                // config packs needs at least one purchase.
                Pack purchase = new Pack(
                    new Purchase[] { new Purchase(featuredPack.purchases[0].purchaseType, featuredPack.purchases[0].count) },
                    featuredPack.priceInCoins, featuredCoinsPack.Key, featuredCoinsPack.Value.bundleNameId, featuredCoinsPack.Value.saleAmount);
                this.featuredCoinsPacks[coinsPacks2] = purchase;
                coinsPacks2++;
            }
            
            // The counter is reused for the booster and coin arrays, so it is reset before each
            // fill.
            coinsPacks2 = 0;
            this.boostersPacks = new Pack[boostersPacks.Count];
            foreach (KeyValuePair<int, ShopConfig.Pack> pack in boostersPacks)
            {
                Purchase[] purchases = new Purchase[pack.Value.purchases.Length];
                for (int j = 0; j < purchases.Length; j++)
                {
                    ShopConfig.Purchase purchase = pack.Value.purchases[j];
                    purchases[j] = new Purchase(purchase.purchaseType, purchase.count);
                }

                this.boostersPacks[coinsPacks2] = new Pack(purchases, 0, pack.Key, pack.Value.bundleNameId, pack.Value.saleAmount);
                coinsPacks2++;
            }

            coinsPacks2 = 0;
            this.coinsPacks = new Pack[coinsPacks.Count];
            foreach (KeyValuePair<int, ShopConfig.Pack> pack in coinsPacks)
            {
                Purchase[] purchases = new Purchase[pack.Value.purchases.Length];
                for (int j = 0; j < purchases.Length; j++)
                {
                    ShopConfig.Purchase purchase = pack.Value.purchases[j];
                    purchases[j] = new Purchase(purchase.purchaseType, purchase.count);
                }

                this.coinsPacks[coinsPacks2] = new Pack(purchases, 0, pack.Key, pack.Value.bundleNameId, pack.Value.saleAmount);
                coinsPacks2++;
            }
        }
        
        /// <summary>
        /// One reward line of a pack: what is granted and how many.
        /// </summary>
        public struct Purchase
        {
            public ShopConfig.PurchaseType purchaseType;
            public int count;

            public Purchase(ShopConfig.PurchaseType purchaseType, int count)
            {
                this.purchaseType = purchaseType;
                this.count = count;
            }
        }

        /// <summary>
        /// Display and purchase data of one pack; shopId is the value the click handlers pass to
        /// ShopManager.
        /// </summary>
        public struct Pack
        {
            public Purchase[] purchases;
            public int priceInCoins;
            public int shopId;
            public string packNameId;
            public int saleAmount;

            public Pack(Purchase[] purchases, int priceInCoins, int shopId, string packName, int saleAmount)
            {
                this.purchases = purchases;
                this.priceInCoins = priceInCoins;
                this.shopId = shopId;
                this.saleAmount = saleAmount;
                this.packNameId = packName;
            }
        }
    }
}
