/*
 * Base class for one ads network. A subclass starts the network through the Initialize coroutine
 * and answers the show and readiness calls. It reports each network event by calling the protected
 * On* methods, which pass it on to the AdHelper singleton. That singleton is reached through
 * AdHelper.Instance, which creates an AdHelper if the scene has none.
 */
using System.Collections;
using Evvezo.Utils;

namespace Evvezo.PianoDuet
{
    /// <summary>
    /// One ads network. The network's events are reported back to AdHelper through the On* methods.
    /// </summary>
    public abstract class AdsProvider
    {
        public abstract IEnumerator Initialize();
        public abstract void OnApplicationPaused(bool isPaused);
        public abstract void OnEnabled();
        public abstract bool IsInterstitialReady();
        public abstract bool IsRewardVideoReady();
        public abstract bool IsRewardVideoAvailable();
        public abstract string Name();
        public abstract void ShowInterstitial();
        public abstract void ShowRewardVideo();

        protected void OnInitialized()
        {
            AdHelper.Instance.OnInitialized(this);
        }

        /// <summary>
        /// A failed interstitial and a closed one end the same way, so the game's waiting callback
        /// runs once in either case.
        /// </summary>
        protected void OnInterstitialFailed()
        {
            AdHelper.Instance.OnInterstitialDone();
        }

        protected void OnInterstitialClosed()
        {
            AdHelper.Instance.OnInterstitialDone();
        }

        protected void OnRewardVideoFailed()
        {
            AdHelper.Instance.OnRewardVideoFailed();
        }

        protected void OnRewardVideoWatched()
        {
            AdHelper.Instance.OnRewardVideoWatched();
        }

        /// <summary>
        /// A closed video ends the request without reporting success or failure.
        /// </summary>
        protected void OnRewardVideoClosed()
        {
            AdHelper.Instance.OnRewardVideoClosed();
        }
    }
}
