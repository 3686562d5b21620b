// Stand-in for the Google Mobile Ads (Admob) SDK: a load succeeds on the next frame and raises
// OnAdLoaded; a show of a loaded ad unloads it and raises OnAdRewarded (videos) then OnAdClosed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        static string appId;

        public static void Initialize(string appId)
        {
            MobileAds.appId = appId;
            Debug.Log("Admob: initialized " + appId);
        }
    }

    public class AdRequest
    {
        readonly List<string> testDevices;

        AdRequest(List<string> testDevices) { this.testDevices = testDevices; }

        public class Builder
        {
            readonly List<string> testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build() => new AdRequest(testDevices);
        }
    }

    public class Reward : EventArgs
    {
        /// <summary>
        /// Type and Amount are fixed here, whereas the SDK fills them from the reward set for the
        /// ad unit.
        /// </summary>
        public string Type = "coins";
        public double Amount = 1;
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    /// <summary>The loaded state shared by both ad kinds.</summary>
    public abstract class AdBase
    {
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public bool IsLoaded() => loaded;

        protected void Load(string adUnitId)
        {
            Debug.Log("Admob: loading " + adUnitId);
            // Loading never fails here, so OnAdFailedToLoad is never raised.
            Engine.NextFrame(() =>
            {
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        protected bool Unload()
        {
            if (!loaded) return false;
            loaded = false;
            return true;
        }

        protected void Closed() => OnAdClosed?.Invoke(this, EventArgs.Empty);
    }

    public class RewardBasedVideoAd : AdBase
    {
        static RewardBasedVideoAd instance;

        public static RewardBasedVideoAd Instance => instance ??= new RewardBasedVideoAd();

        static RewardBasedVideoAd() => UnityEngine.Services.OnReset += () => instance = null;

        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) => Load(adUnitId);

        public void Show()
        {
            if (!Unload()) return;
            Debug.Log("Admob: rewarded video shown");
            OnAdRewarded?.Invoke(this, new Reward());
            Closed();
        }
    }

    public class InterstitialAd : AdBase
    {
        readonly string adUnitId;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) => Load(adUnitId);

        public void Show()
        {
            if (!Unload()) return;
            Debug.Log("Admob: interstitial shown");
            Closed();
        }

        public void Destroy() => Unload();
    }
}
