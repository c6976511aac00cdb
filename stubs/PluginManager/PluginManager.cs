// Stand-in for the in-app purchase and video ads plugin (global PluginManager; PM.PMAction<T1,T2>, PM.PMActionString):
// the plugin becomes ready and in-apps initialise on the next frame; there is no store and no ad network, so a
// purchase fails (unpaid), nothing is bought, prices are empty and no video is available, unless a test's own call
// (the Test* hooks) says otherwise; such a call may also have the player close the video before its end. Results
// come on the next frame, as from the native side. Reset on Engine.Resetting.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PM
{
    public delegate void PMAction<T1, T2>(T1 arg1, T2 arg2);
    public delegate void PMActionString(string value);
}

public static class PluginManager
{
    const string AdSource = "none";

    public static event Action PluginManagerIsReadyEvent;
    public static event Action InitInappsSuccessfullEvent;
    public static event PM.PMAction<string, bool> PurchaseInappSucesfullEvent;
    public static event PM.PMActionString PurchaseInappFailEvent;
    public static event PM.PMActionString VideoAvailableEvent;
    public static event PM.PMActionString VideoDisplayedEvent;
    public static event PM.PMActionString VideoRequestedEvent;
    public static event Action<int> VideoWatchedWithSuccessEvent;
    public static event Action FailWhileWathchingVideoEvent;
#pragma warning disable CS0414 // never raised: in-apps always initialise
    public static event Action InitInappsFailEvent;
#pragma warning restore CS0414
    public static event Action VideoWatchingCancelledEvent;

    static readonly HashSet<string> purchasableProducts = new HashSet<string>();
    static readonly HashSet<string> boughtProducts = new HashSet<string>();
    static readonly Dictionary<string, KeyValuePair<string, string>> prices = new Dictionary<string, KeyValuePair<string, string>>();
    static bool videoAvailable;
    static int videoReward = 1;
    static bool videoCancelled;

    public static bool IsPluginManagerReady { get; private set; }

    static PluginManager()
    {
        Engine.Resetting += () =>
        {
            PluginManagerIsReadyEvent = null;
            InitInappsSuccessfullEvent = null;
            InitInappsFailEvent = null;
            PurchaseInappSucesfullEvent = null;
            PurchaseInappFailEvent = null;
            VideoAvailableEvent = null;
            VideoDisplayedEvent = null;
            VideoRequestedEvent = null;
            VideoWatchedWithSuccessEvent = null;
            VideoWatchingCancelledEvent = null;
            FailWhileWathchingVideoEvent = null;
            IsPluginManagerReady = false;
            purchasableProducts.Clear();
            boughtProducts.Clear();
            prices.Clear();
            videoAvailable = false;
            videoReward = 1;
            videoCancelled = false;
        };
    }

    // Test hooks: only a test's own call makes a purchase or a video succeed.
    public static void TestSetPurchaseSucceeds(string productId, bool succeeds = true)
    {
        if (succeeds) purchasableProducts.Add(productId);
        else purchasableProducts.Remove(productId);
    }

    public static void TestSetInappPrice(string productId, string formattedPrice, string currencyCode) =>
        prices[productId] = new KeyValuePair<string, string>(formattedPrice, currencyCode);

    public static void TestSetVideoAvailable(bool available, int reward = 1, bool cancelledByPlayer = false)
    {
        videoAvailable = available;
        videoReward = reward;
        videoCancelled = cancelledByPlayer;
    }

    public static void StartPluginManager()
    {
        Debug.Log("PluginManager: start");
        NextFrameDispatcher.NextFrame(() =>
        {
            IsPluginManagerReady = true;
            PluginManagerIsReadyEvent?.Invoke();
        });
    }

    public static void InitInapps(string[] productIds)
    {
        Debug.Log("PluginManager: init in-apps " + string.Join(", ", productIds ?? new string[0]));
        NextFrameDispatcher.NextFrame(() => InitInappsSuccessfullEvent?.Invoke());
    }

    public static void BuyInapp(string productId, bool consumable)
    {
        bool succeeds = purchasableProducts.Contains(productId);
        Debug.Log("PluginManager: buy " + productId + (succeeds ? " -> paid (test)" : " -> not paid"));
        NextFrameDispatcher.NextFrame(() =>
        {
            if (!succeeds)
            {
                PurchaseInappFailEvent?.Invoke(productId);
                return;
            }
            if (!consumable) boughtProducts.Add(productId);
            PurchaseInappSucesfullEvent?.Invoke(productId, true);
        });
    }

    public static bool IsInappBought(string productId) => boughtProducts.Contains(productId);

    public static string GetInappPrice(string productId) => prices.TryGetValue(productId, out var price) ? price.Key : string.Empty;

    public static string GetInappCurrencyCode(string productId) => prices.TryGetValue(productId, out var price) ? price.Value : string.Empty;

    public static bool IsAnyVideoAdAvaileable(string placement) => videoAvailable;

    public static void CacheVideo(string placement)
    {
        Debug.Log("PluginManager: cache video " + placement + (videoAvailable ? "" : " -> no ad"));
        if (!videoAvailable) return;
        NextFrameDispatcher.NextFrame(() =>
        {
            VideoRequestedEvent?.Invoke(AdSource);
            if (videoAvailable) VideoAvailableEvent?.Invoke(AdSource);
        });
    }

    public static void ShowVideoForCoin(string placement)
    {
        bool available = videoAvailable;
        Debug.Log("PluginManager: show video " + placement + (available ? "" : " -> no ad"));
        NextFrameDispatcher.NextFrame(() =>
        {
            if (!available)
            {
                FailWhileWathchingVideoEvent?.Invoke();
                return;
            }
            VideoDisplayedEvent?.Invoke(AdSource);
            if (videoCancelled) VideoWatchingCancelledEvent?.Invoke();
            else VideoWatchedWithSuccessEvent?.Invoke(videoReward);
        });
    }
}
