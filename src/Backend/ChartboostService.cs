/*
 * Adapts the static Chartboost SDK to the AdService contract, using the default location for every
 * query, load and show. InitService subscribes to the SDK's static rewarded-video and interstitial
 * events and requests one ad of each kind. Loads, failures and closes call onAdStateChanged, and
 * closes and failures also request another load. The rewarded callbacks are held in fields from
 * ShowRewardedVideo until the complete or close event.
 */
using System;
using ChartboostSDK;
using UnityEngine;

namespace Backend {
    class ChartboostService : AdService
    {
        Action completedCallback;
        Action closedCallback;

        public ChartboostService(BackendConfig config): base(config)
        {
        }

        /// <summary>
        /// Handlers are added to static SDK events, so this must run only once per instance;
        /// Backends calls it once from Start.
        /// </summary>
        public override void InitService(Action onAdStateChanged)
        {            
            // Completion runs the caller's callback and clears both fields, so a close after
            // completion runs no closed callback.
            Chartboost.didCompleteRewardedVideo += (CBLocation arg1, int arg2) => {
                FlurrySDK.Flurry.LogEvent("Chartboost didCompleteRewardedVideo");

                if (completedCallback != null) {
                    completedCallback();
                }

                completedCallback = null;
                closedCallback = null;
            };

            // Close runs the closed callback, reports the new state and requests the next video.
            Chartboost.didCloseRewardedVideo += (obj) => {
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

            Chartboost.didFailToLoadRewardedVideo += (CBLocation arg1, CBImpressionError arg2) => {
                Debug.LogError("Chartboost.didFailToLoadRewardedVideo");

                if (onAdStateChanged != null) {
                    onAdStateChanged();
                }

                CacheRewardedVideo();
            };

            Chartboost.didCacheRewardedVideo += (obj) => {                
                Debug.LogError("Chartboost.didCacheRewardedVideo");

                if (onAdStateChanged != null) {
                    onAdStateChanged();
                }
            };

            CacheRewardedVideo();

            // Interstitials have no caller callbacks; closing only logs, reports the state and
            // requests the next one.
            Chartboost.didCloseInterstitial += (obj) => {
                FlurrySDK.Flurry.LogEvent("Chartboost didCloseInterstitial");

                if (onAdStateChanged != null) {
                    onAdStateChanged();
                }

                CacheInsterstitial();
            };

            Chartboost.didFailToLoadInterstitial += (CBLocation arg1, CBImpressionError arg2) => {
                Debug.LogError("Chartboost.didFailToLoadInterstitial");

                if (onAdStateChanged != null) {
                    onAdStateChanged();
                }

                CacheInsterstitial();
            };

            Chartboost.didCacheInterstitial += (obj) => {
                Debug.LogError("Chartboost.didCacheInterstitial");

                if (onAdStateChanged != null) {
                    onAdStateChanged();
                }
            };

            CacheInsterstitial();
        }

        public override void ShowRewardedVideo(Action onRewardedVideoCompleted, Action onRewardedVideoClosed)
        {
            FlurrySDK.Flurry.LogEvent("Chartboost ShowRewardedVideo");

            completedCallback = onRewardedVideoCompleted;
            closedCallback = onRewardedVideoClosed;

            Chartboost.showRewardedVideo(CBLocation.Default);
        }

        public override bool HasRewardedVideo()
        {
            return Chartboost.hasRewardedVideo(CBLocation.Default);
        }

        public override string ToString() {
            return "Chartboost";
        }

        /// <summary>
        /// There is no loaded check here, so every call sends a cache request to the SDK.
        /// </summary>
        public override void CacheRewardedVideo()
        {
            Debug.Log("ChartboostService.CacheRewardedVideo");
            Chartboost.cacheRewardedVideo(CBLocation.Default);
        }

        /// <summary>
        /// There is no readiness check; Backends only calls this on a service whose
        /// HasInsterstitial returned true.
        /// </summary>
        public override void ShowInterstitial()
        {
            Chartboost.showInterstitial (CBLocation.Default);
        }

        public override bool HasInsterstitial()
        {
            return Chartboost.hasInterstitial(CBLocation.Default);
        }

        public override void CacheInsterstitial()
        {
            Debug.Log("ChartboostService.CacheInsterstitial");
            Chartboost.cacheInterstitial(CBLocation.Default);
        }
    }
}
