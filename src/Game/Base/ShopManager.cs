/*
 * Sells shop packs and single items, charging either in-game coins kept in PlayerParams or real
 * money through PluginManager's in-app store, and reports each step to registered analytics
 * observers. SetConfig must run before any price or pack method, because they all read shopConfig.
 * PreInitialize subscribes the plugin's init and purchase events and Initialize starts store
 * initialization; a failed initialization is retried every 10 seconds. Pack purchases go through
 * BuyPack, which takes a one-shot free path, a coin path via TrySpendCoins or a store path via
 * TryPurchaseForReal, then grants contents with AddPurchasedItems and runs the caller's analytics
 * lambda.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Game.Analytics;
using Game.Base.Boosters;
using Game.Base.Configs;
using Game.UI.Dialogs;
using PM;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.Base
{
	/// <summary>
	/// The single instance is registered as an analytics event sender on first access to Instance;
	/// all shop state lives in it.
	/// </summary>
	public class ShopManager : IAnalyticsEventSender
	{
		private static ShopManager instance = null;
		/// <summary>
		/// Null until SetConfig is called; every price, pack and Buy method dereferences it.
		/// </summary>
		private ShopConfig shopConfig;
		/// <summary>
		/// One-shot flag consumed by the next BuyPack call, whichever pack list it targets;
		/// BuyAdditionalWave, BuyMaxLives, BuyPaywallUnlock and BuyThreeLifesForever ignore it.
		/// </summary>
		private bool nextPurchaseFree = false;

		/// <summary>
		/// Set true only by the init success handler and never reset here; it gates both InitInapps
		/// and TryPurchaseForReal.
		/// </summary>
		private bool inappsInitialized = false;

		/// <summary>
		/// Continuation stored by TryPurchaseForReal while the store is not initialized; the init
		/// handlers run one of the pair and then clear both.
		/// </summary>
		private Action OnRetryInitInappsSuccess = null; 
		private Action OnRetryInitInappsFail = null;

		//IAP Products
		public const string THREE_LIVES_FOREVER_PRODUCT = "three_lives_forever";

		private ShopManager()
		{
		}

		/// <summary>
		/// Raised after every successful store initialization, including the first, and then set to
		/// null, so each subscription fires at most once.
		/// </summary>
		public event Action PurchasesReInitializedAfterFail;

		public static ShopManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ShopManager();
					
					// On first access the new instance is handed to ObserversRegisterer, which is
					// where analytics observers get attached.
					ObserversRegisterer.RegisterAnalyticsEventSenders(instance);
				}

				return instance;
			}
		}

		public bool PurchasesInitialized
		{
			get { return inappsInitialized; }
		}

		public int AdditionalWavePrice
		{
			get { return shopConfig.additionalWavePrice; }
		}

		public int OneLifePrice
		{
			get { return shopConfig.oneLifePrice; }
		}

		public int PaywallUnlockPrice
		{
			get { return shopConfig.paywallUnlockPrice; }
		}

		/// <summary>
		/// Parses the store's localized price string for the three-lives product into a float using
		/// the current culture's currency rules. For example, "12.50." loses its single trailing
		/// period and becomes 12.50. If parsing fails, TryParse leaves the value at 0 and 0 is
		/// returned.
		/// </summary>
		public float ThreeLifesForeverPrice
		{
			get
			{
				string priceFormatted = PluginManager.GetInappPrice(THREE_LIVES_FOREVER_PRODUCT);
				
				if (priceFormatted.EndsWith("."))
				{
					priceFormatted = priceFormatted.Remove(priceFormatted.Length - 1);
				}

				float threeLifesForeverPrice;
				Single.TryParse(priceFormatted, NumberStyles.Currency, Helpers.GetCurrentCultureInfo(), out threeLifesForeverPrice);
				return threeLifesForeverPrice;		
			}
		}

		/// <summary>
		/// Makes the next BuyPack grant its contents without charging coins or opening the store;
		/// nothing else clears the flag.
		/// </summary>
		public void SetNextPurchaseForFree()
		{
			nextPurchaseFree = true;
		}

		public void SetConfig(ShopConfig config)
		{
			shopConfig = config;
		}

		/// <summary>
		/// Touching Instance here creates the singleton if needed; each call adds one more
		/// subscription to each plugin event.
		/// </summary>
		public static void PreInitialize()
		{
			Debug.Log("pre-initialize shop manager");

			PluginManager.InitInappsSuccessfullEvent += Instance.PluginManagerOnInitInappsSuccessfull;
			PluginManager.InitInappsFailEvent += Instance.PluginManagerOnInitInappsFail;
			// Treats successful purchase events that arrive outside an explicit purchase as
			// restores; the handler is removed on its first success or when a real-money purchase
			// starts.
			PluginManager.PurchaseInappSucesfullEvent += Instance.OnRestoreNonConsumableInapp;
		}

		public static void Initialize()
		{
			InitInapps();
		}

		/// <summary>
		/// Does nothing once initialized. The outcome arrives only through the events subscribed in
		/// PreInitialize, so without that call inappsInitialized never becomes true.
		/// </summary>
		private static void InitInapps()
		{
			if (!Instance.inappsInitialized)
			{
				PluginManager.InitInapps(new[] {"starter_bundle", "defender_bundle", "knight_bundle", "hero_bundle", "king_bundle",
					"currencysoftpack600", "currencysoftpack3300", "currencysoftpack7200", "currencysoftpack15000", "currencysoftpack40500", "currencysoftpack90000",
					THREE_LIVES_FOREVER_PRODUCT});
			}
		}

		/// <summary>
		/// When a purchase was waiting on initialization, its fail path runs, which shows a retry
		/// dialog. Both pending callbacks are then dropped, and a delayed retry is always
		/// scheduled.
		/// </summary>
		private void PluginManagerOnInitInappsFail()
		{
			Debug.LogError("Init in-app fail");

			if (OnRetryInitInappsFail != null)
			{
				OnRetryInitInappsFail.Invoke();
				OnRetryInitInappsFail = null;
				OnRetryInitInappsSuccess = null;
			}

			Helpers.StartCoroutine(RetryInappsInitialization());
		}

		/// <summary>
		/// Waits 10 seconds and retries only if success has not arrived meanwhile; each new failure
		/// schedules another retry, so attempts repeat at 10-second intervals until one succeeds.
		/// </summary>
		private IEnumerator RetryInappsInitialization()
		{
			yield return new WaitForSeconds(10);
			
			if (!inappsInitialized)
			{
				InitInapps();
			}
		}

		private void PluginManagerOnInitInappsSuccessfull()
		{
			Debug.Log("Init in-apps success");
			inappsInitialized = true;
			
			// A purchase that was deferred until initialization is rerun from the start here.
			if (OnRetryInitInappsSuccess != null)
			{
				OnRetryInitInappsSuccess.Invoke();
				OnRetryInitInappsFail = null;
				OnRetryInitInappsSuccess = null;
			}

			if (PurchasesReInitializedAfterFail != null)
			{
				PurchasesReInitializedAfterFail.Invoke();
				PurchasesReInitializedAfterFail = null;
			}
		}

		/// <summary>
		/// Runs for successful plugin purchase events while subscribed and unsubscribes itself
		/// after the first success of any product. For the three-lives product, AddMaxLifes(3) is
		/// called only when MaxEnergie is below 8; with MaxEnergie 7 it runs, with 8 it is skipped.
		/// </summary>
		private void OnRestoreNonConsumableInapp(string productName, bool success)
		{
			Debug.Log("restore product " + productName);
			
			if (success)
			{
				PluginManager.PurchaseInappSucesfullEvent -= OnRestoreNonConsumableInapp;

				if (productName == THREE_LIVES_FOREVER_PRODUCT)
				{
					if (PlayerParams.MaxEnergie < 8)
					{
						PlayerParams.AddMaxLifes(3);
					}
				}
			}
		}

		public SerializableDictionary<int, ShopConfig.Pack> GetBoosterPacks(BoosterType boosterType)
		{
			return shopConfig.GetBoosterPacks(boosterType);
		}

		/// <summary>
		/// The featured list is searched before the regular one, so an id present in both resolves
		/// to the featured pack. An unknown id logs an error and returns 0. The store string is
		/// parsed like ThreeLifesForeverPrice, and a failed parse also yields 0.
		/// </summary>
		public float GetShopBoostersPackPriceInUserCurrencyByID(int id)
		{
			SerializableDictionary<int, ShopConfig.Pack> featuredPacks = GetFeaturedBoosterPacks();
			SerializableDictionary<int, ShopConfig.Pack> regularPacks = GetShopBoostersPacks();

			ShopConfig.Pack pack;
			
			if (featuredPacks.ContainsKey(id))
			{
				pack = featuredPacks[id];
			}
			else if (regularPacks.ContainsKey(id))
			{
				pack = regularPacks[id];
			}
			else
			{
				Debug.LogError("can't find pack by id");
				return 0f;
			}
			
			Debug.Log("pack price " + PluginManager.GetInappPrice(pack.bundleNameId) + " string");

			string priceFormatted = PluginManager.GetInappPrice(pack.bundleNameId);
			
			if (priceFormatted.EndsWith("."))
			{
				priceFormatted = priceFormatted.Remove(priceFormatted.Length - 1);
			}
			
			Single.TryParse(priceFormatted, NumberStyles.Currency, Helpers.GetCurrentCultureInfo(), out var price);
			
			return price;
		}

		/// <summary>
		/// Unlike the booster lookup, the regular list is searched first, so an id present in both
		/// lists resolves to the regular coins pack, including when called for a featured purchase.
		/// </summary>
		public float GetShopCoinsPackPriceInUserCurrencyByID(int id)
		{
			SerializableDictionary<int, ShopConfig.Pack> featuredPacks = GetFeaturedCoinsPacks();
			SerializableDictionary<int, ShopConfig.Pack> regularPacks = GetCoinsPacks();

			ShopConfig.Pack pack;

			if (regularPacks.ContainsKey(id))
			{
				pack = regularPacks[id];
			}
			else if (featuredPacks.ContainsKey(id))
			{
				pack = featuredPacks[id];
			}
			else
			{
				Debug.LogError("can't find pack by id");
				return 0f;
			}

			Debug.Log("pack price " + PluginManager.GetInappPrice(pack.bundleNameId));
			
			string priceFormatted = PluginManager.GetInappPrice(pack.bundleNameId);
			
			if (priceFormatted.EndsWith("."))
			{
				priceFormatted = priceFormatted.Remove(priceFormatted.Length - 1);
			}
			Single.TryParse(priceFormatted, NumberStyles.Currency, Helpers.GetCurrentCultureInfo(), out var price);
			
			return price;
		}
		
		public SerializableDictionary<int, ShopConfig.Pack> GetFeaturedBoosterPacks()
		{
			return shopConfig.GetFeaturedBoosterPacks();
		}

		public SerializableDictionary<int, ShopConfig.Pack> GetFeaturedCoinsPacks()
		{
			return shopConfig.GetFeaturedCoinsPacks();
		}

		public SerializableDictionary<int, ShopConfig.Pack> GetShopBoostersPacks()
		{
			return shopConfig.GetShopBoosterPacks();
		}

		public SerializableDictionary<int, ShopConfig.Pack> GetCoinsPacks()
		{
			return shopConfig.GetCoinsPacks();
		}

		/// <summary>
		/// The lambda runs only after a successful or free purchase. The event type is
		/// PAYMENT_WITH_REAL_CURRENCY even for coin packs, with PAYMENT_PRICE_USD holding the coin
		/// or real price as the pack dictates.
		/// </summary>
		public void BuyShopBoosterPack(int packId)
		{
			SerializableDictionary<int, ShopConfig.Pack> packs = shopConfig.GetShopBoosterPacks();

			BuyPack(packId, packs, () =>
			{
				ShopConfig.Pack pack = packs[packId];
				float payment = pack.priceInCoins;
				
				if (!pack.purchaseForCoins)
					payment = pack.priceInReal;

				AnalyticsEvent eventType = AnalyticsEvent.PAYMENT_WITH_REAL_CURRENCY;
				Dictionary<AnalyticsEventParam, object> eventParams = new Dictionary<AnalyticsEventParam, object>();
				eventParams.Add(AnalyticsEventParam.PRICE_IN_USER_CURRENCY, GetShopBoostersPackPriceInUserCurrencyByID(packId));
				eventParams.Add(AnalyticsEventParam.PRODUCT_TYPE, "shop_bundle");
				eventParams.Add(AnalyticsEventParam.PAYMENT_PRICE_USD, payment);
				eventParams.Add(AnalyticsEventParam.PURCHASE_PACK, pack);
				// The pre-sale price is always derived from priceInReal, even when the pack is
				// sold for coins.
				eventParams.Add(AnalyticsEventParam.PRICE_BEFORE_DISCOUNT, GetPriceBeforeSale(pack.saleAmount, pack.priceInReal));
				eventParams.Add(AnalyticsEventParam.DISCOUNT_PERCENT, pack.saleAmount);
				NotifyObservers(eventType, eventParams);
			});
		}

		public void BuyShopCoins(int packId)
		{
			SerializableDictionary<int, ShopConfig.Pack> packs = shopConfig.GetCoinsPacks();

			BuyPack(packId, packs, () =>
			{
				ShopConfig.Pack pack = packs[packId];
				float payment = pack.priceInCoins;
				
				if (!pack.purchaseForCoins)
					payment = pack.priceInReal;

				AnalyticsEvent eventType = AnalyticsEvent.PAYMENT_WITH_REAL_CURRENCY;
				Dictionary<AnalyticsEventParam, object> eventParams = new Dictionary<AnalyticsEventParam, object>();
				eventParams.Add(AnalyticsEventParam.PRICE_IN_USER_CURRENCY, GetShopCoinsPackPriceInUserCurrencyByID(packId));
				eventParams.Add(AnalyticsEventParam.PRODUCT_TYPE, "shop_coins");
				eventParams.Add(AnalyticsEventParam.PAYMENT_PRICE_USD, payment);
				eventParams.Add(AnalyticsEventParam.PURCHASE_PACK, pack);
				eventParams.Add(AnalyticsEventParam.PRICE_BEFORE_DISCOUNT, GetPriceBeforeSale(pack.saleAmount, pack.priceInReal));
				eventParams.Add(AnalyticsEventParam.DISCOUNT_PERCENT, pack.saleAmount);
				NotifyObservers(eventType, eventParams);
			});
		}

		/// <summary>
		/// Reports a VIRTUAL_PAYMENT. It reads purchases[0], so the pack needs at least one
		/// purchase entry. The caller's callback runs after the analytics event, and only on
		/// success or a free purchase.
		/// </summary>
		public void BuyBoosterPack(int packId, BoosterType boosterType, Action purchaseSuccessFullCallback)
		{
			SerializableDictionary<int, ShopConfig.Pack> packs = shopConfig.GetBoosterPacks(boosterType);

			BuyPack(packId, packs, () =>
			{
				ShopConfig.Pack pack = packs[packId];
				
				AnalyticsEvent eventType = AnalyticsEvent.VIRTUAL_PAYMENT;
				Dictionary<AnalyticsEventParam, object> eventParams = new Dictionary<AnalyticsEventParam, object>();
				eventParams.Add(AnalyticsEventParam.VIRTUAL_PAYMENT_CAUSE, "shop_bundle");
				eventParams.Add(AnalyticsEventParam.VIRTUAL_PAYMENT_PRICE, pack.priceInCoins);
				eventParams.Add(AnalyticsEventParam.VIRTUAL_PAYMENT_AMOUNT, pack.purchases[0].count);
				eventParams.Add(AnalyticsEventParam.VIRTUAL_PAYMENT_ITEM_TYPE, pack.nameID);
				NotifyObservers(eventType, eventParams);
				
				purchaseSuccessFullCallback.Invoke();
			});
		}

		public void BuyFeaturedCoinsPack(int packId)
		{
			SerializableDictionary<int, ShopConfig.Pack> packs = shopConfig.GetFeaturedCoinsPacks();

			BuyPack(packId, packs, () =>
			{
				ShopConfig.Pack pack = packs[packId];
				float payment = pack.priceInCoins;
				
				if (!pack.purchaseForCoins)
					payment = pack.priceInReal;

				AnalyticsEvent eventType = AnalyticsEvent.PAYMENT_WITH_REAL_CURRENCY;
				Dictionary<AnalyticsEventParam, object> eventParams = new Dictionary<AnalyticsEventParam, object>();
				// The price lookup checks the regular coins list first, so a featured id that also
				// exists in the regular list reports the regular pack's store price.
				eventParams.Add(AnalyticsEventParam.PRICE_IN_USER_CURRENCY, GetShopCoinsPackPriceInUserCurrencyByID(packId));
				eventParams.Add(AnalyticsEventParam.PRODUCT_TYPE, "shop_featured_coins");
				eventParams.Add(AnalyticsEventParam.PAYMENT_PRICE_USD, payment);
				eventParams.Add(AnalyticsEventParam.PURCHASE_PACK, pack);
				eventParams.Add(AnalyticsEventParam.PRICE_BEFORE_DISCOUNT, GetPriceBeforeSale(pack.saleAmount, pack.priceInReal));
				eventParams.Add(AnalyticsEventParam.DISCOUNT_PERCENT, pack.saleAmount);
				NotifyObservers(eventType, eventParams);
			});
		}

		public void BuyFeaturedBoosterPack(int packId)
		{
			SerializableDictionary<int, ShopConfig.Pack> packs = shopConfig.GetFeaturedBoosterPacks();

			BuyPack(packId, packs, () =>
			{
				ShopConfig.Pack pack = packs[packId];
				
				AnalyticsEvent eventType = AnalyticsEvent.PAYMENT_WITH_REAL_CURRENCY;
				Dictionary<AnalyticsEventParam, object> eventParams = new Dictionary<AnalyticsEventParam, object>();
				eventParams.Add(AnalyticsEventParam.PRICE_IN_USER_CURRENCY, GetShopBoostersPackPriceInUserCurrencyByID(packId));
				eventParams.Add(AnalyticsEventParam.PRODUCT_TYPE, "shop_featured_bundle");
				// Unlike the other real-money packs, PAYMENT_PRICE_USD is always priceInReal here.
				eventParams.Add(AnalyticsEventParam.PAYMENT_PRICE_USD, pack.priceInReal);
				eventParams.Add(AnalyticsEventParam.PURCHASE_PACK, pack);
				eventParams.Add(AnalyticsEventParam.PRICE_BEFORE_DISCOUNT, GetPriceBeforeSale(pack.saleAmount, pack.priceInReal));
				eventParams.Add(AnalyticsEventParam.DISCOUNT_PERCENT, pack.saleAmount);
				NotifyObservers(eventType, eventParams);
			});
		}

		public bool BuyAdditionalWave()
		{
			// TrySpendCoins only checks the balance; coins are subtracted after the analytics
			// event. On a shortfall the shop dialog opens and false is returned.
			if (TrySpendCoins(shopConfig.additionalWavePrice))
			{
				AnalyticsEvent eventType = AnalyticsEvent.VIRTUAL_PAYMENT;
				Dictionary<AnalyticsEventParam, object> eventParams = new Dictionary<AnalyticsEventParam, object>();
				eventParams.Add(AnalyticsEventParam.VIRTUAL_PAYMENT_CAUSE, "buy_additional_wave");
				eventParams.Add(AnalyticsEventParam.VIRTUAL_PAYMENT_PRICE, shopConfig.additionalWavePrice);
				eventParams.Add(AnalyticsEventParam.VIRTUAL_PAYMENT_AMOUNT, 1);
				eventParams.Add(AnalyticsEventParam.VIRTUAL_PAYMENT_ITEM_TYPE, "additional_wave");
				NotifyObservers(eventType, eventParams);

				PlayerParams.SubstractCoins(shopConfig.additionalWavePrice);
				return true;
			}
			
			return false;
		}

		public bool BuyMaxLives()
		{
			// The click event is sent before the balance check, so it is reported even when the
			// purchase fails.
			AnalyticsEvent eventType = AnalyticsEvent.SHOP_ITEM_CLICKED;
			Dictionary<AnalyticsEventParam, object> eventParams = new Dictionary<AnalyticsEventParam, object>();
			eventParams.Add(AnalyticsEventParam.CURRENCY_TYPE, "coins");
			eventParams.Add(AnalyticsEventParam.SHOP_ITEM_PRICE, (float) shopConfig.oneLifePrice);
			eventParams.Add(AnalyticsEventParam.SHOP_ITEM_ID, "restore_lifes");
			NotifyObservers(eventType, eventParams);

			if (TrySpendCoins(shopConfig.oneLifePrice))
			{
				eventType = AnalyticsEvent.VIRTUAL_PAYMENT;
				eventParams = new Dictionary<AnalyticsEventParam, object>();
				eventParams.Add(AnalyticsEventParam.VIRTUAL_PAYMENT_CAUSE, "restore_lifes");
				eventParams.Add(AnalyticsEventParam.VIRTUAL_PAYMENT_PRICE, shopConfig.oneLifePrice);
				eventParams.Add(AnalyticsEventParam.VIRTUAL_PAYMENT_AMOUNT, 1);
				eventParams.Add(AnalyticsEventParam.VIRTUAL_PAYMENT_ITEM_TYPE, "restore_lifes");
				NotifyObservers(eventType, eventParams);

				PlayerParams.RestoreEnergie();
				PlayerParams.SubstractCoins(shopConfig.oneLifePrice);
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Buys the non-consumable three-lives product through the store. Nothing is granted here;
		/// the caller's onSuccessCallback runs after the payment event.
		/// </summary>
		public void BuyThreeLifesForever(Action onSuccessCallback)
		{
			AnalyticsEvent eventType = AnalyticsEvent.SHOP_ITEM_CLICKED;
			Dictionary<AnalyticsEventParam, object> eventParams = new Dictionary<AnalyticsEventParam, object>();
			eventParams.Add(AnalyticsEventParam.CURRENCY_TYPE, "real");
			eventParams.Add(AnalyticsEventParam.SHOP_ITEM_PRICE, shopConfig.threeLifesForeverPrice);
			eventParams.Add(AnalyticsEventParam.SHOP_ITEM_ID, "three_lifes_forever");
			NotifyObservers(eventType, eventParams);

			TryPurchaseForReal(THREE_LIVES_FOREVER_PRODUCT, false, () =>
			{
				// Built only as an analytics payload, with an empty purchase list and the config
				// price.
				ShopConfig.Pack pack = new ShopConfig.Pack(new ShopConfig.Purchase[0], false, 0, shopConfig.threeLifesForeverPrice,
					THREE_LIVES_FOREVER_PRODUCT);

				AnalyticsEvent et = AnalyticsEvent.PAYMENT_WITH_REAL_CURRENCY;
				Dictionary<AnalyticsEventParam, object> ep = new Dictionary<AnalyticsEventParam, object>();
				// A failed parse leaves priceInUserCurrency at 0.
				Single.TryParse(PluginManager.GetInappPrice(THREE_LIVES_FOREVER_PRODUCT), NumberStyles.Currency, Helpers.GetCurrentCultureInfo(), out var priceInUserCurrency);
				ep.Add(AnalyticsEventParam.PRICE_IN_USER_CURRENCY, priceInUserCurrency);
				ep.Add(AnalyticsEventParam.PRODUCT_TYPE, THREE_LIVES_FOREVER_PRODUCT);
				ep.Add(AnalyticsEventParam.PAYMENT_PRICE_USD, shopConfig.threeLifesForeverPrice);
				ep.Add(AnalyticsEventParam.PURCHASE_PACK, pack);
				ep.Add(AnalyticsEventParam.PRICE_BEFORE_DISCOUNT, shopConfig.threeLifesForeverPrice);
				ep.Add(AnalyticsEventParam.DISCOUNT_PERCENT, 0);
				NotifyObservers(et, ep);
				
				onSuccessCallback.Invoke();
			});
		}

		/// <summary>
		/// Follows the same pattern as BuyMaxLives: a click event first, then a balance check, then
		/// a virtual payment event and the coin deduction.
		/// </summary>
		public bool BuyPaywallUnlock()
		{
			AnalyticsEvent eventType = AnalyticsEvent.SHOP_ITEM_CLICKED;
			Dictionary<AnalyticsEventParam, object> eventParams = new Dictionary<AnalyticsEventParam, object>();
			eventParams.Add(AnalyticsEventParam.CURRENCY_TYPE, "coins");
			eventParams.Add(AnalyticsEventParam.SHOP_ITEM_PRICE, (float) shopConfig.paywallUnlockPrice);
			eventParams.Add(AnalyticsEventParam.SHOP_ITEM_ID, "paywall_unlock");
			NotifyObservers(eventType, eventParams);

			if (TrySpendCoins(shopConfig.paywallUnlockPrice))
			{
				eventType = AnalyticsEvent.VIRTUAL_PAYMENT;
				eventParams = new Dictionary<AnalyticsEventParam, object>();
				eventParams.Add(AnalyticsEventParam.VIRTUAL_PAYMENT_CAUSE, "paywall_unlock");
				eventParams.Add(AnalyticsEventParam.VIRTUAL_PAYMENT_PRICE, shopConfig.paywallUnlockPrice);
				eventParams.Add(AnalyticsEventParam.VIRTUAL_PAYMENT_AMOUNT, 1);
				eventParams.Add(AnalyticsEventParam.VIRTUAL_PAYMENT_ITEM_TYPE, "paywall_unlock");
				NotifyObservers(eventType, eventParams);

				PlayerParams.SubstractCoins(shopConfig.paywallUnlockPrice);
				return true;
			}

			return false;
		}
		
		public string UserCurrencyShortCode()
		{
			// The store currency code of the three-lives product stands for the user's currency
			// for every product.
			return PluginManager.GetInappCurrencyCode(THREE_LIVES_FOREVER_PRODUCT);
		}

		/// <summary>
		/// Checks the balance but never deducts; callers subtract afterwards. Spending exactly the
		/// balance is allowed: with 50 coins, amount 50 gives 0 and passes, while amount 80 gives
		/// -30 and opens the shop dialog instead.
		/// </summary>
		private bool TrySpendCoins(int amount)
		{
			if (PlayerParams.Coins - amount < 0)
			{
				ShopDialog dialog = DialogsController.CreateShopDialog();
				dialog.InitializeWithData(new ShopDialogData(Instance.GetFeaturedBoosterPacks(),
					Instance.GetFeaturedCoinsPacks(), Instance.GetShopBoostersPacks(), Instance.GetCoinsPacks()));
				dialog.Show();

				return false;
			}

			return true;
		}

		private void BuyPack(int packId, SerializableDictionary<int, ShopConfig.Pack> packs, Action purchaseSuccessfullCallback)
		{
			// An unknown packId throws KeyNotFoundException here, before any flag or balance
			// check.
			ShopConfig.Pack pack = packs[packId];

			if (nextPurchaseFree)
			{
				// Free path: contents are granted and the flag is cleared without a click event or
				// any charge, but the caller's lambda still reports its payment event.
				AddPurchasedItems(pack);
				
				nextPurchaseFree = false;
				
				purchaseSuccessfullCallback.Invoke();
			}
			else
			{
				float payment = pack.priceInCoins;
				
				if (!pack.purchaseForCoins)
					payment = pack.priceInReal;

				AnalyticsEvent eventType = AnalyticsEvent.SHOP_ITEM_CLICKED;
				Dictionary<AnalyticsEventParam, object> eventParams = new Dictionary<AnalyticsEventParam, object>();
				// Sent for every non-free attempt, before the purchase can still fail.
				eventParams.Add(AnalyticsEventParam.CURRENCY_TYPE, pack.purchaseForCoins ? "coins" : "real");
				eventParams.Add(AnalyticsEventParam.SHOP_ITEM_PRICE, payment);
				eventParams.Add(AnalyticsEventParam.SHOP_ITEM_ID, pack.nameID);
				NotifyObservers(eventType, eventParams);

				if (pack.purchaseForCoins)
				{
					// On a shortfall nothing is granted and the callback does not run;
					// TrySpendCoins has already shown the shop.
					if (TrySpendCoins(pack.priceInCoins))
					{
						AddPurchasedItems(pack);
						
						PlayerParams.SubstractCoins(pack.priceInCoins);
						purchaseSuccessfullCallback.Invoke();
					}
				}
				else
				{
					// Every pack is bought as a consumable; contents are granted only when the
					// store reports success.
					TryPurchaseForReal(pack.bundleNameId, true, () =>
					{
						AddPurchasedItems(pack);
						purchaseSuccessfullCallback.Invoke();
					});
				}
			}
		}

		/// <summary>
		/// Disables the current EventSystem to block UI input while a store purchase is in
		/// progress, and re-enables it on success, on failure, or when the purchase is deferred
		/// until initialization. Removing the restore handler first keeps this purchase from also
		/// being handled as a restore.
		/// </summary>
		private void TryPurchaseForReal(string purchaseKey, bool consumable, Action onPurchaseSuccesfull)
		{
			PluginManager.PurchaseInappSucesfullEvent -= OnRestoreNonConsumableInapp;

			EventSystem es = EventSystem.current;
			es.enabled = false;

			// Declared as null first so that each lambda can unsubscribe both handlers, itself
			// included.
			PMAction<string, bool> onPurchaseSuccessfullCallback = null;
			PMActionString onPurchaseFailCallback = null;

			// Unsubscribes both handlers, then shows a retry dialog. Retry starts a fresh attempt
			// with new handlers, while cancel only closes the dialog.
			onPurchaseFailCallback = param =>
			{
				PluginManager.PurchaseInappSucesfullEvent -= onPurchaseSuccessfullCallback;
				PluginManager.PurchaseInappFailEvent -= onPurchaseFailCallback;

				YesNoDialog dialog = DialogsController.CreateYesNoDialog(true);
				dialog.InitializeWithData(new YesNoDialogData(LanguageManager.Instance.GetTextValue("shop_purchase_fail"), () =>
				{
					es.enabled = true;
					TryPurchaseForReal(purchaseKey, consumable, onPurchaseSuccesfull);
				}, null, true,
					LanguageManager.Instance.GetTextValue("yes_no_dialog_retry"),
					LanguageManager.Instance.GetTextValue("yes_no_dialog_cancel"), null, false, false));

				es.enabled = true;
				dialog.Show();
			};

			// Runs for any success event while subscribed, whatever product name or flag it
			// carries, and completes this attempt once.
			onPurchaseSuccessfullCallback = (param1, param2) =>
			{
				YesNoDialog dialog = DialogsController.CreateYesNoDialog(true);

				dialog.InitializeWithData(new YesNoDialogData(LanguageManager.Instance.GetTextValue("shop_purchase_success"),
					null, null, false,
					LanguageManager.Instance.GetTextValue("yes_no_dialog_great"), null, null, false, false));

				dialog.Show();

				PluginManager.PurchaseInappSucesfullEvent -= onPurchaseSuccessfullCallback;
				PluginManager.PurchaseInappFailEvent -= onPurchaseFailCallback;

				onPurchaseSuccesfull.Invoke();

				es.enabled = true;
			};

			// Starts the store purchase, then listens for its outcome.
			if (inappsInitialized)
			{
				PluginManager.BuyInapp(purchaseKey, consumable);

				PluginManager.PurchaseInappSucesfullEvent += onPurchaseSuccessfullCallback;
				PluginManager.PurchaseInappFailEvent += onPurchaseFailCallback;
			}
			else
			{
				// Input is re-enabled and any earlier pending continuation is overwritten. When
				// init succeeds the whole attempt reruns; when it fails the fail callback shows
				// the retry dialog, and its unsubscriptions remove nothing because no handlers
				// were added.
				es.enabled = true;

				OnRetryInitInappsFail = () => { onPurchaseFailCallback.Invoke(String.Empty); };
				OnRetryInitInappsSuccess = () => { TryPurchaseForReal(purchaseKey, consumable, onPurchaseSuccesfull); };

				InitInapps();
			}
		}

		/// <summary>
		/// Grants each entry in order, and an empty list grants nothing. ENERGIE ignores count and
		/// restores energy; unknown types are logged and skipped.
		/// </summary>
		private static void AddPurchasedItems(ShopConfig.Pack pack)
		{
			for (int i = 0; i < pack.purchases.Length; i++)
			{
				ShopConfig.Purchase purchase = pack.purchases[i];

				switch (purchase.purchaseType)
				{
					case ShopConfig.PurchaseType.COINS:
						PlayerParams.AddCoins(purchase.count);
						break;

					case ShopConfig.PurchaseType.ENERGIE:
						PlayerParams.RestoreEnergie();
						break;

					case ShopConfig.PurchaseType.TRAINING_BOOSTER:
						PlayerParams.AddBooster(BoosterType.TRAINING, purchase.count);
						break;

					case ShopConfig.PurchaseType.COLORING_BOOSTER:
						PlayerParams.AddBooster(BoosterType.COLORING, purchase.count);
						break;

					case ShopConfig.PurchaseType.UNION_BOOSTER:
						PlayerParams.AddBooster(BoosterType.UNION, purchase.count);
						break;

					case ShopConfig.PurchaseType.LIGHTING_BOOSTER:
						PlayerParams.AddBooster(BoosterType.LIGHTING, purchase.count);
						break;

					case ShopConfig.PurchaseType.METEORS_BOOSTER:
						PlayerParams.AddBooster(BoosterType.METEORS, purchase.count);
						break;

					case ShopConfig.PurchaseType.FREEZE_BOOSTER:
						PlayerParams.AddBooster(BoosterType.FREEZE, purchase.count);
						break;

					case ShopConfig.PurchaseType.STUN_BOOSTER:
						PlayerParams.AddBooster(BoosterType.STUN, purchase.count);
						break;

					case ShopConfig.PurchaseType.CLEANSE_BOOSTER:
						PlayerParams.AddBooster(BoosterType.CLEANSE, purchase.count);
						break;

					case ShopConfig.PurchaseType.ADDITIONAL_MOVES_STARTUP_BOOSTER:
						PlayerParams.AddBooster(BoosterType.STARTUP_ADDITIONAL_MOVES, purchase.count);
						break;

					case ShopConfig.PurchaseType.ATTACK_AURA_STARTUP_BOOSTER:
						PlayerParams.AddBooster(BoosterType.STARTUP_ATTACK_AURA, purchase.count);
						break;

					case ShopConfig.PurchaseType.KILL_ENEMIES_STARTUP_BOOSTER:
						PlayerParams.AddBooster(BoosterType.STARTUP_KILL_ENEMIES, purchase.count);
						break;

					default:
						Debug.LogError("unknown purchase");
						break;
				}
			}
		}

		/// <summary>
		/// Duplicates are not checked, so an observer added twice is notified twice.
		/// RemoveEventsObserver takes no argument and removes every observer.
		/// </summary>
		private List<IAnalyticsObserver> analyticsObservers = new List<IAnalyticsObserver>();
		public void RegisterEventsObserver(IAnalyticsObserver observer)
		{
			analyticsObservers.Add(observer);
		}
		
		public void RemoveEventsObserver()
		{
			analyticsObservers.Clear();
		}
		
		/// <summary>
		/// Notifies synchronously in registration order; eventParams may be null.
		/// </summary>
		public void NotifyObservers(AnalyticsEvent eventType, Dictionary<AnalyticsEventParam, object> eventParams = null)
		{
			foreach (IAnalyticsObserver observer in analyticsObservers)
			{
				observer.OnNotify(eventType, eventParams);
			}
		}
	
		/// <summary>
		/// Reverses a percentage discount and rounds to a whole number. For 25% off 7.5, percent is
		/// 75 and 750 / 75 gives 10. For 30% off 4.99, 499 / 70 ≈ 7.13 rounds to 7. With saleAmount
		/// 0 the price is returned unrounded.
		/// </summary>
		private static float GetPriceBeforeSale(int saleAmount, float priceAfterSale)
		{
			if (saleAmount == 0)
			{
				return priceAfterSale;
			}

			int percent = (100 - saleAmount);
			float bakedPrice = (int) Mathf.RoundToInt((100.0f * priceAfterSale) / percent);

			return bakedPrice;
		}
	}
}
