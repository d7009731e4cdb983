/*
 * Adapts the IronSource ad SDK to the AdsProvider base class. A coroutine initializes the SDK and
 * subscribes to its interstitial and rewarded-video events, then after five seconds starts loading
 * an interstitial in the background. Interstitial loading uses two flags and an attempt counter:
 * one flag marks a load in flight, the other marks that the ad should be shown once ready, and the
 * counter allows up to three loads per request. SDK callbacks update stored counters on
 * GameDetails, pause and resume game time around rewarded videos, send analytics, and report
 * outcomes through the base-class hooks. When an interstitial closes, the next one starts loading
 * immediately.
 */
using UnityEngine;
using System.Collections;
using Evvezo.Utils;
using Evvezo.PianoDuet;


public class AdsIronSource : AdsProvider
{
    public const string NAME = "IronSource";

    /// <summary>
    /// Load failures are retried in InterstitialAdLoadFailedEvent up to this total. With 3,
    /// failures move the counter 1, 2, 3, so the first load plus two reloads are made before the
    /// request is abandoned.
    /// </summary>
    private const int MAX_INTERSTITIAL_ATTEMPTS = 3;

    /// <summary>
    /// Set only after the SDK init call returns without throwing. Both readiness checks return it
    /// directly.
    /// </summary>
    private bool initialized;

    private int nInterstitialAttempts;

    /// <summary>
    /// True while a show is pending, meaning the interstitial should be shown as soon as the
    /// current load finishes.
    /// </summary>
    private bool showingInterstitial;

    /// <summary>
    /// True from loadInterstitial until the ad is ready or all attempts fail. ShowInterstitial does
    /// nothing while it is set.
    /// </summary>
    private bool requestingInterstitial;

    private string APP_KEY = "" ;

    public AdsIronSource()
    {
        try
        {
        }
        catch (System.Exception)
        {
        }
    }



    public override IEnumerator Initialize()
    {
        // The key is read from the game settings each time Initialize runs, and the Android field
        // is the one used.
        APP_KEY = ConfigManager.instance.ConfigGameSetting.IRONSRC_ANDROID_KEY;
        Development.Log("Ads - Initializing IronSource:" + APP_KEY);
        initialized = false;
        try
        {
            IronSourceConfig.Instance.setClientSideCallbacks(true);
            string text = IronSource.Agent.getAdvertiserId();
            Development.Log("Ads - IronSource Advertiser Id : " + text);
            Development.Log("Ads - IronSource validateIntegration");
            IronSource.Agent.validateIntegration();
            Development.Log("Ads - IronSource: Unity version " + IronSource.unityVersion());
            Development.Log("Ads - IronSource Init");
            // The advertiser id is used as the SDK user id and, below, as the UID for user
            // property tracking.
            IronSource.Agent.setUserId(text);
            IronSource.Agent.init(APP_KEY);
            // Handlers are attached only after init. If any earlier step throws, they are never
            // attached and initialized stays false.
            OnEnabled();
            initialized = true;

            UserPropertiesTracker.Instance.SetUID(text);
        }
        catch (System.Exception)
        {
        }
        finally
        {
            // Running in finally means the base class is notified whether initialization succeeded
            // or not.
            OnInitialized();
        }
        // The first interstitial load waits five seconds after init and is a preload only, with
        // thenShow false.
        yield return new WaitForSeconds(5f);
        try
        {
            RequestInterstial(false);


        }
        catch
        {
        }
        yield break;
    }

    public override void OnApplicationPaused(bool isPaused)
    {
        try
        {
            // Forwards Unity's pause state to the SDK.
            IronSource.Agent.onApplicationPause(isPaused);
        }
        catch (System.Exception)
        {
        }
    }

    public override void OnEnabled()
    {
        try
        {
            IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
            IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
            IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
            IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailEvent;
            IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
            IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
            IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
            IronSourceEvents.onInterstitialAdRewardedEvent += InterstitialAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Reports only that initialization succeeded, not that an ad is loaded. ShowInterstitial
    /// checks actual readiness and loads on demand.
    /// </summary>
    public override bool IsInterstitialReady()
    {
        return this.initialized;
    }

    public override bool IsRewardVideoReady()
    {
        return this.initialized;
    }

    /// <summary>
    /// Unlike IsRewardVideoReady, this asks the SDK whether a rewarded video is actually loaded.
    /// </summary>
    public override bool IsRewardVideoAvailable()
    {
        return IronSource.Agent.isRewardedVideoAvailable();
    }

    public override string Name()
    {
        return AdsIronSource.NAME;
    }

    /// <summary>
    /// Handles three cases: it ignores the call while a show or load is pending, shows at once if
    /// the SDK has an ad loaded, and otherwise starts a load that shows on ready. For example, a
    /// call during the startup preload returns without doing anything, because
    /// requestingInterstitial is set.
    /// </summary>
    public override void ShowInterstitial()
    {
        if (this.showingInterstitial || this.requestingInterstitial)
        {
            return;
        }
        if (IronSource.Agent.isInterstitialReady())
        {
            this.showingInterstitial = false;
            this.ShowReadyInterstitial();
            return;
        }
        this.RequestInterstial(true);
    }

    /// <summary>
    /// If no video is available or the SDK call throws, failure is reported to the base class at
    /// once. Success and close are reported later by the SDK events.
    /// </summary>
    public override void ShowRewardVideo()
    {
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            try
            {
                IronSource.Agent.showRewardedVideo();
                return;
            }
            catch (System.Exception)
            {
                this.OnRewardVideoFailed();
                return;
            }
        }
        this.OnRewardVideoFailed();
    }

    private void ShowReadyInterstitial()
    {
        // When AdHelper refuses, the show is reported as a failure rather than silently skipped.
        // The pending show is cleared first either way, so a refusal does not block later shows.
        this.showingInterstitial = false;
        if (!AdHelper.CanShowInterstitial())
        {
            this.OnInterstitialFailed();
            return;
        }
        try
        {
            IronSource.Agent.showInterstitial();
        }
        catch (System.Exception)
        {
            this.OnInterstitialFailed();
        }
    }

    /// <summary>
    /// Resets the attempt counter, so each new request gets the full three loads.
    /// </summary>
    private void RequestInterstial(bool thenShow = false)
    {
        this.showingInterstitial = thenShow;
        this.nInterstitialAttempts = 0;
        this.requestingInterstitial = true;
        IronSource.Agent.loadInterstitial();
    }

    /// <summary>
    /// Clearing requestingInterstitial lets ShowInterstitial act again. A show happens here only if
    /// the request was made with thenShow true.
    /// </summary>
    private void InterstitialAdReadyEvent()
    {
        Development.Log("Ads - IronSource interstitial ready");
        this.requestingInterstitial = false;
        if (this.showingInterstitial)
        {
            this.ShowReadyInterstitial();
        }
    }

    /// <summary>
    /// After the limit, both flags are cleared so a later ShowInterstitial starts a fresh request
    /// instead of being ignored.
    /// </summary>
    private void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        Development.Log("Ads - IronSource interstitial not loaded, code: " + error.getCode() + ", description : " + error.getDescription());
        ++this.nInterstitialAttempts;
        if (this.nInterstitialAttempts < MAX_INTERSTITIAL_ATTEMPTS)
        {
            IronSource.Agent.loadInterstitial();
        }
        else
        {
            this.requestingInterstitial = false;
            this.showingInterstitial = false;
        }
    }

    private void InterstitialAdShowSucceededEvent()
    {
        Development.Log("Ads - IronSource interstitial shown");
    }

    private void InterstitialAdShowFailEvent(IronSourceError error)
    {
        Development.Log("Ads - IronSource interstitial not shown, code :  " + error.getCode() + ", description : " + error.getDescription());
        this.OnInterstitialFailed();
    }

    private void InterstitialAdClickedEvent()
    {
        Development.Log("Ads - IronSource interstitial clicked");
 
        // Each GameDetails counter is saved right after it changes.
        GameDetails.instance.totalClickOnFullAds++;
        GameDetails.instance.Save();
        
    }

    private void InterstitialAdOpenedEvent()
    {
        Development.Log("Ads - IronSource interstitial opened");

        GameDetails.instance.totalFullAdsShown++;
        GameDetails.instance.Save();
    }
    

    private void InterstitialAdClosedEvent()
    {

        GameDetails.instance.totalFullAdsFinished++;
        GameDetails.instance.Save();

        Development.Log("Ads - IronSource interstitial closed");
        // Notifies the base class first, then preloads the next interstitial without showing it.
        this.OnInterstitialClosed();
        this.RequestInterstial(false);
    }

    private void InterstitialAdRewardedEvent()
    {
        Development.Log("Ads - IronSource interstitial rewarded");
    }

    private void RewardedVideoAvailabilityChangedEvent(bool canShowAd)
    {
        Development.Log("Ads - IronSource rewarded video ready = " + canShowAd);
     // Availability changes are passed to AdHelper for logging under this provider's name.
     AdHelper.Instance.LogRewardVideoRequestStatus(AdsIronSource.NAME, canShowAd);
    }

    private void RewardedVideoAdOpenedEvent()
    {
        Development.Log("Ads - IronSource rewarded video opened");
        // Cleared when the video opens. RewardedVideoAdClosedEvent treats it still being false as
        // a failed revive.
        GameDetails.instance.rewardAdsCompleted = false;
        
        // Game time stops while the video is open. It is set back to 1 on close or on show
        // failure.
        Time.timeScale = 0;
        Cysano.GUIManager.instance.RewardVideoTapped();
        #region ga,analytic,tracking
        System.Collections.Generic.Dictionary<string,object> dicEvtAnalytic
              = new System.Collections.Generic.Dictionary<string, object>()
              {
                  {"reward",    "Revive" }
              };

        AnalyticService.Instance.LogEvent("videoads_click", dicEvtAnalytic, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
        FirebaseManager.Instance.LogEvent("videoads_click", dicEvtAnalytic);
        #endregion
    }

    private void RewardedVideoAdRewardedEvent(IronSourcePlacement ssp)
    {
        Development.Log("Ads - IronSource rewarded video rewarded: amount = " + ssp.getRewardAmount() + " name = " + ssp.getRewardName());
        // The reward amount and name are only logged; the base-class hook receives no amount.
        this.OnRewardVideoWatched();

    }

    private void RewardedVideoAdClosedEvent()
    {
        // If the completion flag is still false when the video closes, the continue panel is
        // hidden and the level-failed screen is shown, before the base class is told of the close.
        Time.timeScale = 1;
        //fail revive
        if (GameDetails.instance.rewardAdsCompleted == false)
        {
            Cysano.GUIManager.instance._ReviveMenu.continuePanel.SetActive(false);
            Cysano.GUIManager.instance.LevelFailedUI();
        }


        Development.Log("Ads - IronSource rewarded video closed");
        this.OnRewardVideoClosed();
    }

    private void RewardedVideoAdStartedEvent()
    {
        Development.Log("Ads - IronSource rewarded video started");
        // The shown counter rises when playback starts, not when the video opens.
        GameDetails.instance.totalRewardAdsShown++;
        GameDetails.instance.Save();

        #region ga,analytic,tracking
        System.Collections.Generic.Dictionary<string, object> dicEvtAnalytic
              = new System.Collections.Generic.Dictionary<string, object>()
              {
                  { "reward",    "Revive" }
              };

        AnalyticService.Instance.LogEvent("videoads_show", dicEvtAnalytic, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
        FirebaseManager.Instance.LogEvent("videoads_show", dicEvtAnalytic);

        #endregion
    }


    private void RewardedVideoAdEndedEvent()
    {
        Development.Log("Ads - IronSource rewarded video ended");
    }

    private void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        // Time is restored here as well as on close, since opening the video set it to 0.
        Time.timeScale = 1;
        Development.Log("Ads - IronSource rewarded video failed, code :  " + error.getCode() + ", description : " + error.getDescription());
        this.OnRewardVideoFailed();
    }
}
