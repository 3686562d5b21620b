/*
 * Adapts the Google Mobile Ads rewarded-video singleton and one interstitial object to the
 * AdService contract. InitService wires the SDK event handlers and then starts loading both ad
 * kinds. Every load, failure or close calls onAdStateChanged so the owner can recompute
 * availability. ShowRewardedVideo stores the caller's callbacks in fields, which the reward and
 * close handlers run and then clear. A closed or failed ad triggers a new load.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

namespace Backend {
    class AdmobService : AdService
    {
        /// <summary>
        /// These hold the callbacks of the rewarded video being shown. ShowRewardedVideo sets them,
        /// and the reward or close handler clears them, so each runs at most once per show.
        /// </summary>
        Action completedCallback;
        Action closedCallback;

        InterstitialAd interstitial;

        public AdmobService(BackendConfig config): base(config)
        {
        }

        public override void InitService(Action onAdStateChanged)
        {            
            MobileAds.Initialize(config.platform.appid);

            // The reward handler logs an analytics event, runs the completion callback and clears
            // both fields, so a later close event runs no closed callback for this show.
            RewardBasedVideoAd.Instance.OnAdRewarded += (sender, e) => {
                FlurrySDK.Flurry.LogEvent("Admob OnAdRewarded");

                if (completedCallback != null) {
                    completedCallback();
                }

                completedCallback = null;
                closedCallback = null;
            };

            // After a close, availability is reported first and a new video is requested, so the
            // next show has an ad ready.
            RewardBasedVideoAd.Instance.OnAdClosed += (sender, e) => {
                if (closedCallback != null) {
                    closedCallback();
                }

                closedCallback = null;
                completedCallback = null;

                if (onAdStateChanged != null) {
                    onAdStateChanged();
                }

                CacheRewardedVideo();
            };

            // A failed load reports the state and immediately requests another load.
            RewardBasedVideoAd.Instance.OnAdFailedToLoad += (sender, e) => {
                Debug.LogError("Admob.RewardBasedVideoAd.Instance.OnAdFailedToLoad");

                if (onAdStateChanged != null) {
                    onAdStateChanged();
                }

                CacheRewardedVideo();
            };

            RewardBasedVideoAd.Instance.OnAdLoaded += (sender, e) => {
                Debug.LogError("Admob.RewardBasedVideoAd.Instance.OnAdLoaded");

                if (onAdStateChanged != null) {
                    onAdStateChanged();
                }
            };

            CacheRewardedVideo();

            // The interstitial object must exist before CacheInsterstitial, which returns early
            // while it is null.
            CreateInterstitial(onAdStateChanged);
            CacheInsterstitial();
        }

        public override void ShowRewardedVideo(Action onRewardedVideoCompleted, Action onRewardedVideoClosed)
        {
            FlurrySDK.Flurry.LogEvent("Admob ShowRewardedVideo");

            Debug.Log("Admob ShowRewardedVideo");
            completedCallback = onRewardedVideoCompleted;
            closedCallback = onRewardedVideoClosed;

            RewardBasedVideoAd.Instance.Show();
        }

        public override bool HasRewardedVideo()
        {
            return RewardBasedVideoAd.Instance.IsLoaded();
        }

        public override string ToString()
        {
            return "Admob";
        }

        public override void CacheRewardedVideo()
        {
            // The request is skipped when a video is already loaded, so repeated calls from the
            // close or failure handlers do not reload a ready ad.
            if (RewardBasedVideoAd.Instance.IsLoaded()) return;

            Debug.Log("AdmobService.CacheRewardedVideo");
            var adUnitId = config.platform.videoid;
            var request = new AdRequest.Builder()
                    .AddTestDevice("5A56C0254EE939FAD1E9126AB6CBCEFA")
                    .AddTestDevice("D2EC80369EE7F450A6D96966492258A1")
                    .Build();

            RewardBasedVideoAd.Instance.LoadAd(request, adUnitId);
        }

        /// <summary>
        /// This does nothing when no interstitial is loaded; Backends only calls it on services
        /// whose HasInsterstitial returned true.
        /// </summary>
        public override void ShowInterstitial()
        {
            if (interstitial != null && interstitial.IsLoaded())
            {
                interstitial.Show();
            }
        }

        public override bool HasInsterstitial()
        {
            return interstitial != null && interstitial.IsLoaded();
        }
        
        public override void CacheInsterstitial()
        {            
            // No load happens before CreateInterstitial has run or while an ad is already loaded.
            if (interstitial == null) return;
            if (interstitial.IsLoaded()) return;
            
            Debug.Log("AdmobService.CacheInsterstitial");

            var request = new AdRequest.Builder()
                    .AddTestDevice("5A56C0254EE939FAD1E9126AB6CBCEFA")
                    .AddTestDevice("D2EC80369EE7F450A6D96966492258A1")
                    .Build();

            interstitial.LoadAd(request);
        }

        /// <summary>
        /// Builds a fresh interstitial with its own handlers unless the current one is loaded,
        /// destroying an unloaded old one first. It runs at init and again from the close handler,
        /// so a shown interstitial is replaced by a new object rather than reloaded.
        /// </summary>
        void CreateInterstitial(Action onAdStateChanged) {            
            var adUnitId = config.platform.insterstitial;
            if (interstitial != null) {
                if (interstitial.IsLoaded()) {
                    return;
                }
                
                interstitial.Destroy();
            }       

            interstitial = new InterstitialAd(adUnitId);

            // Closing reports the state, swaps in a new interstitial through CreateInterstitial
            // and loads it; the new object's handlers capture the same callback.
            interstitial.OnAdClosed += (sender, e) => {
                FlurrySDK.Flurry.LogEvent("Admob interstitial OnAdClosed");

                Debug.Log("Admob.this.interstitial.OnAdClosed");

                if (onAdStateChanged != null) {
                    onAdStateChanged();
                }

                CreateInterstitial(onAdStateChanged);

                CacheInsterstitial();
            };

            // A failed load reports the state and retries on the same object.
            interstitial.OnAdFailedToLoad += (sender, e) => {
                Debug.LogError("Admob.this.interstitial.OnAdFailedToLoad");

                if (onAdStateChanged != null) {
                    onAdStateChanged();
                }

                CacheInsterstitial();
            };

            interstitial.OnAdLoaded += (sender, e) => {
                Debug.LogError("Admob.this.interstitial.OnAdLoaded");

                if (onAdStateChanged != null) {
                    onAdStateChanged();
                }
            };
        }
    }
}
