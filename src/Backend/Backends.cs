/*
 * Reads Backends.json, builds one AdService per configured network when ads are enabled, and
 * starts the analytics session using the log entry's key. Start initialises every service with
 * OnAdStateChange. That method recomputes whether any service has a rewarded video or an
 * interstitial and raises the change events only when a combined flag flips. Show requests pick a
 * random ready service; when none is ready, every service is asked to load instead.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using FlurrySDK;

namespace Backend {
    class Backends : MonoBehaviour
    {
        public Action<bool> OnRewardedVideoChanged;
        public Action<bool> OnInterstitialChanged;

        readonly string ConfigFile = "Backends.json";

        /// <summary>
        /// Services are kept in config order. The list is empty when ads are disabled; then both
        /// flags stay false and show requests only log.
        /// </summary>
        List<AdService> ads = new List<AdService>();

        /// <summary>
        /// These hold the combined availability; the properties below compare against them so that
        /// events fire only on change.
        /// </summary>
        bool _HasRewardedVideo = false;
        bool _HasInterstitial = false;

        void Awake() {
            var json = GameUtil.ReadAllText(ConfigFile);
            var config = JsonConvert.DeserializeObject<BackendsConfig>(json);
            if (GameConfig.EnableAds) {
                foreach (var adConfig in config.ads) {
                    var ad = CreateService(adConfig);
                    ads.Add(ad);
                }
            }

            // The analytics key comes from the running platform's app id in the log block.
            var flurryKey = config.log.platform.appid;
         
            new Flurry.Builder()
            .WithCrashReporting(true)
            .WithLogEnabled(true)
            .WithLogLevel(Flurry.LogLevel.VERBOSE)
            .Build(flurryKey);

            Flurry.SetReportLocation(true);
        }

        /// <summary>
        /// Initialisation waits until Start, after Awake has built the list, and every service gets
        /// the same callback.
        /// </summary>
        void Start() {
            foreach (var ad in ads) {
                ad.InitService(OnAdStateChange);
            }
        }

        /// <summary>
        /// Any service calls this on a load, failure or close. One ready service is enough: for
        /// example, Admob without a video and Chartboost with one make HasRewardedVideo true.
        /// </summary>
        void OnAdStateChange() {
            var hasRewardedVideo = false; 
            foreach (var service in ads) {
                if (service.HasRewardedVideo()) {
                    hasRewardedVideo = true;
                    break;
                }
            }

            HasRewardedVideo = hasRewardedVideo;

            var hasInterstitial = false;
            foreach (var service in ads) {
                if (service.HasInsterstitial()) {
                    hasInterstitial = true;
                    break;
                }
            }

            HasInterstitial = hasInterstitial;            
        }

        /// <summary>
        /// The setter raises OnRewardedVideoChanged only when the value differs, so a recomputation
        /// with the same result raises nothing.
        /// </summary>
        public bool HasRewardedVideo {
            get {return _HasRewardedVideo;}
            set {
                if (_HasRewardedVideo != value) {
                    _HasRewardedVideo = value;
                    if (OnRewardedVideoChanged != null) {
                        OnRewardedVideoChanged(value);
                    }
                }
            }
        }

        public bool HasInterstitial {
            get {return _HasInterstitial;}
            set {
                if (_HasInterstitial != value) {
                    _HasInterstitial = value;
                    if (OnInterstitialChanged != null) {
                        OnInterstitialChanged(value);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the config name to a service. Any name other than admob or chartboost throws, which
        /// stops Awake before the analytics setup.
        /// </summary>
        AdService CreateService(BackendConfig config) {
            switch (config.name) {
                case "admob":
                    return new AdmobService(config);
                case "chartboost":
                    return new ChartboostService(config);
                default:
                    throw new NotImplementedException();
            }
        }

        internal void ShowRewardedVideo(Action onRewardedVideoCompleted, Action onRewardedVideoClosed)
        {
            var services = ads.Where(service => service.HasRewardedVideo());
            if (services.Any()) {                

                var message = "Rewarded Video Ready: ";
                foreach (var ready in services) {
                    message += ready.ToString() + ", ";
                }

                Debug.Log(message);

                // Range with int arguments excludes the upper bound, so with two ready services
                // the index is 0 or 1.
                var index = UnityEngine.Random.Range(0, services.Count());
                var service = services.ToList()[index];
                service.ShowRewardedVideo(onRewardedVideoCompleted, onRewardedVideoClosed);
            } else {
                // With nothing ready, every service is asked to load so that a later request can
                // succeed; the caller's callbacks are not run.
                Debug.LogError("No Rewarded Video");  
                foreach (var ad in ads) {
                    ad.CacheRewardedVideo();
                }         
            }
        }

        internal void ShowInsterstitial()
        {
            // This uses the same random choice among ready services as rewarded video; when none
            // is ready, every service is asked to load an interstitial.
            var services = ads.Where(service => service.HasInsterstitial());
            if (services.Any()) {                

                var message = "Interstitial Ready: ";
                foreach (var ready in services) {
                    message += ready.ToString() + ", ";
                }

                Debug.Log(message);

                var index = UnityEngine.Random.Range(0, services.Count());
                var service = services.ToList()[index];
                service.ShowInterstitial();
            } else {
                Debug.LogError("No Interstitial");  
                foreach (var ad in ads) {
                    ad.CacheInsterstitial();
                }         
            }
        }
    }

    /// <summary>
    /// Shape of Backends.json: a list of ad network entries, each named admob or chartboost, and a
    /// log entry whose platform app id becomes the analytics key.
    /// </summary>
    public class BackendsConfig {
        public List<BackendConfig> ads;
        public BackendConfig log;
    }

    public class BackendConfig {
        public string name;

        public PlatformConfig ios;
        public PlatformConfig android;

        /// <summary>The ios block on an iPhone, else the android block.</summary>
        public PlatformConfig platform => Application.platform == RuntimePlatform.IPhonePlayer ? ios : android;
    }

    /// <summary>
    /// These are per-platform identifiers; the Admob service reads appid, videoid and
    /// insterstitial.
    /// </summary>
    public class PlatformConfig {
        public string appid;
        public string appsignature;
        public string videoid;
        public string insterstitial;
    }
}
