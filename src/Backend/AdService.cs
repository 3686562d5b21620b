/*
 * Base for one ad network. Each subclass gets its backend config in the constructor and is
 * initialised once through InitService with a state-change callback. After that it answers
 * availability queries and preloads and shows rewarded videos and interstitials.
 */
using System;
using ChartboostSDK;

namespace Backend {
    abstract class AdService
    {
        protected BackendConfig config;

        public AdService(BackendConfig config) {
            this.config = config;
        }

        public abstract void InitService(Action onAdStateChanged);
        public abstract void ShowRewardedVideo(Action onRewardedVideoCompleted, Action onRewardedVideoClosed);
        public abstract bool HasRewardedVideo();
        public abstract void CacheRewardedVideo();
        public abstract void ShowInterstitial();
        public abstract bool HasInsterstitial();
        public abstract void CacheInsterstitial();
    }
}
