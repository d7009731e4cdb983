// Stand-in for the IronSource ads SDK: it loads and plays an ad at once, raising its events in the
// SDK's order. Switches let a run have no video fill, no interstitial fill, a video closed early,
// a failed video show or a click on the interstitial.
using System;
using UnityEngine;

public class IronSourceError
{
    readonly int code;
    readonly string description;
    public IronSourceError(int code, string description) { this.code = code; this.description = description; }
    public int getCode() => code;
    public string getDescription() => description;
}

public class IronSourcePlacement
{
    readonly string rewardName;
    readonly int rewardAmount;
    public IronSourcePlacement(string rewardName, int rewardAmount) { this.rewardName = rewardName; this.rewardAmount = rewardAmount; }
    public string getRewardName() => rewardName;
    public int getRewardAmount() => rewardAmount;
}

public class IronSourceConfig
{
    public static IronSourceConfig Instance { get; } = new IronSourceConfig();
    public void setClientSideCallbacks(bool status) { }
}

public static class IronSourceEvents
{
    public static event Action onInterstitialAdReadyEvent, onInterstitialAdShowSucceededEvent, onInterstitialAdClickedEvent,
        onInterstitialAdOpenedEvent, onInterstitialAdClosedEvent, onInterstitialAdRewardedEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent, onInterstitialAdShowFailedEvent, onRewardedVideoAdShowFailedEvent;
    public static event Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdClosedEvent, onRewardedVideoAdStartedEvent, onRewardedVideoAdEndedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;

    internal static void Raise(Action a) => a?.Invoke();
    internal static void RaiseInterstitialReady() => Raise(onInterstitialAdReadyEvent);
    internal static void RaiseInterstitialLoadFailed(IronSourceError e) => onInterstitialAdLoadFailedEvent?.Invoke(e);
    internal static void RaiseInterstitialShow(bool click)
    {
        Raise(onInterstitialAdOpenedEvent);
        Raise(onInterstitialAdShowSucceededEvent);
        if (click) Raise(onInterstitialAdClickedEvent);
        Raise(onInterstitialAdClosedEvent);
    }
    internal static void RaiseVideoAvailability(bool available) => onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
    internal static void RaiseVideoShowFailed(IronSourceError e) => onRewardedVideoAdShowFailedEvent?.Invoke(e);
    internal static void RaiseVideo(bool watchedToEnd)
    {
        Raise(onRewardedVideoAdOpenedEvent);
        Raise(onRewardedVideoAdStartedEvent);
        if (watchedToEnd)
        {
            Raise(onRewardedVideoAdEndedEvent);
            // The placement is always "Revive" with amount 1, whereas the SDK passes the reward
            // configured for the shown placement.
            onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement("Revive", 1));
        }
        Raise(onRewardedVideoAdClosedEvent);
    }

    /// <summary>For a fresh run in the same process.</summary>
    public static void Clear()
    {
        onInterstitialAdReadyEvent = onInterstitialAdShowSucceededEvent = onInterstitialAdClickedEvent = null;
        onInterstitialAdOpenedEvent = onInterstitialAdClosedEvent = onInterstitialAdRewardedEvent = null;
        onInterstitialAdLoadFailedEvent = onInterstitialAdShowFailedEvent = onRewardedVideoAdShowFailedEvent = null;
        onRewardedVideoAdOpenedEvent = onRewardedVideoAdClosedEvent = onRewardedVideoAdStartedEvent = onRewardedVideoAdEndedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
    }
}

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    // Switches the host sets for a run.
    public static bool VideoFill = true, InterstitialFill = true, CloseVideoEarly, VideoShowFails, ClickInterstitial;

    bool initialized, interstitialLoaded;

    public static string unityVersion() => "stand-in";
    /// <summary>
    /// Returns the device's unique identifier, while the SDK returns the platform's advertising
    /// identifier.
    /// </summary>
    public string getAdvertiserId() => SystemInfo.deviceUniqueIdentifier;
    public void validateIntegration() => Debug.Log("[IronSource] integration valid");
    public void setUserId(string id) { }
    public void onApplicationPause(bool paused) => Debug.Log("[IronSource] paused = " + paused);

    public void init(string appKey)
    {
        initialized = true;
        interstitialLoaded = false;
        IronSourceEvents.RaiseVideoAvailability(VideoFill);
    }

    public bool isRewardedVideoAvailable() => initialized && VideoFill;
    public bool isInterstitialReady() => interstitialLoaded;

    public void showRewardedVideo()
    {
        Debug.Log("[IronSource] rewarded video shown");
        // A video plays even when none is available or init was never called, whereas the SDK
        // reports a show failure in that case.
        if (VideoShowFails) IronSourceEvents.RaiseVideoShowFailed(new IronSourceError(1, "Show failed"));
        else IronSourceEvents.RaiseVideo(!CloseVideoEarly);
    }

    public void loadInterstitial()
    {
        interstitialLoaded = InterstitialFill;
        if (InterstitialFill) IronSourceEvents.RaiseInterstitialReady();
        else IronSourceEvents.RaiseInterstitialLoadFailed(new IronSourceError(2, "No fill"));
    }

    public void showInterstitial()
    {
        Debug.Log("[IronSource] interstitial shown");
        // The interstitial shows even if none was loaded, and onInterstitialAdShowFailedEvent is
        // never raised, unlike the SDK, which fails the show.
        interstitialLoaded = false;
        IronSourceEvents.RaiseInterstitialShow(ClickInterstitial);
    }
}
