/*
 * Sits between the game and a single ads provider, which Initialize creates. A caller's success,
 * fail or done callbacks are stored until the provider reports back through the internal On*
 * methods. Each stored callback is cleared before it runs. Until Initialize has run, reward
 * requests fail at once and interstitial requests run their callback at once.
 */
using System;
using Evvezo.PianoDuet;

namespace Evvezo.Utils
{
    /// <summary>
    /// The game's door to the ads provider: it shows the ads and hands each result to the caller.
    /// </summary>
    public class AdHelper : SingletonMono<AdHelper>
    {
        private AdsProvider provider;
        private Action onRewardSuccess;
        private Action onRewardFail;
        private Action onInterstitialDone;

        public void Initialize()
        {
            provider = new AdsIronSource();
            // The provider's Initialize is a coroutine, so it runs on this component; the provider
            // signals readiness through OnInitialized.
            StartCoroutine(provider.Initialize());
        }

        public bool RewardVideoAvailable
        {
            get { return provider != null && provider.IsRewardVideoAvailable(); }
        }

        /// <summary>
        /// Interstitials can be switched off remotely; they are on unless the value says false.
        /// </summary>
        public static bool CanShowInterstitial()
        {
            bool enabled;
            // Only a value that parses as false turns interstitials off. "False" gives false,
            // "true" gives true, and an unparsable value such as "off" gives true.
            return !bool.TryParse(FirebaseManager.Instance.GetStringValueRemoteConfig(GameConsts.INTERSTITIAL_ENABLE_KEY), out enabled) || enabled;
        }

        public void ShowRewardVideo(RewardType type, Action onSuccess, Action onFail)
        {
            Development.Log("Ads - show rewarded video for " + type);
            // A new request overwrites the callbacks of any earlier request still waiting, so only
            // the latest caller hears a result.
            onRewardSuccess = onSuccess;
            onRewardFail = onFail;
            if (provider == null)
            {
                // With no provider the failure takes the same path as a network failure, so onFail
                // runs before this call returns.
                OnRewardVideoFailed();
                return;
            }
            provider.ShowRewardVideo();
        }

        public void ShowInterstitial(Action callback)
        {
            // A skipped interstitial still runs the callback so the caller's flow goes on.
            if (provider == null || !CanShowInterstitial())
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }
            onInterstitialDone = callback;
            provider.ShowInterstitial();
        }

        public void LogRewardVideoRequestStatus(string network, bool available)
        {
            Development.Log("Ads - " + network + " rewarded video fill: " + available);
        }

        /// <summary>
        /// Unity calls this on the component when the app pauses or resumes, and the event is
        /// passed on to the network.
        /// </summary>
        private void OnApplicationPause(bool isPaused)
        {
            if (provider != null)
            {
                provider.OnApplicationPaused(isPaused);
            }
        }

        internal void OnInitialized(AdsProvider initialized)
        {
            Development.Log("Ads - " + initialized.Name() + " initialized");
        }

        internal void OnInterstitialDone()
        {
            // The field is cleared before the callback runs. A callback that asks for another
            // interstitial then keeps its new callback, and a repeated done event finds nothing to
            // run.
            Action callback = onInterstitialDone;
            onInterstitialDone = null;
            if (callback != null)
            {
                callback();
            }
        }

        internal void OnRewardVideoWatched()
        {
            EndRewardVideo(onRewardSuccess);
        }

        internal void OnRewardVideoFailed()
        {
            EndRewardVideo(onRewardFail);
        }

        private void EndRewardVideo(Action result)
        {
            // Both callbacks are cleared before the chosen one runs, so each request gets at most
            // one result, and a callback may start another video without having its own callbacks
            // wiped.
            onRewardSuccess = null;
            onRewardFail = null;
            if (result != null)
            {
                result();
            }
        }

        /// <summary>
        /// A video closed before its reward is handled by the provider; the callbacks are dropped.
        /// </summary>
        internal void OnRewardVideoClosed()
        {
            EndRewardVideo(null);
        }
    }
}

public enum RewardType
{
    Continue
}
