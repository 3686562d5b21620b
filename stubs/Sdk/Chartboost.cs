// Stand-in for the Chartboost SDK: a cache succeeds on the next frame and raises its cached event;
// a show of a cached ad uncaches it and raises completed (videos) then closed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    /// <summary>
    /// Only Default exists here; the SDK defines many more named locations.
    /// </summary>
    public class CBLocation
    {
        readonly string name;

        CBLocation(string name) { this.name = name; }

        public static readonly CBLocation Default = new CBLocation("Default");

        public override string ToString() => name;
    }

    public enum CBImpressionError { Internal, NoAdFound, NetworkFailure }

    public static class Chartboost
    {
        static readonly HashSet<CBLocation> videos = new HashSet<CBLocation>();
        static readonly HashSet<CBLocation> interstitials = new HashSet<CBLocation>();

        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didCacheInterstitial;

        static Chartboost() => UnityEngine.Services.OnReset += () =>
        {
            videos.Clear();
            interstitials.Clear();
            didCompleteRewardedVideo = null;
            didCloseRewardedVideo = null;
            didFailToLoadRewardedVideo = null;
            didCacheRewardedVideo = null;
            didCloseInterstitial = null;
            didFailToLoadInterstitial = null;
            didCacheInterstitial = null;
        };

        public static bool hasRewardedVideo(CBLocation location) => videos.Contains(location);

        public static bool hasInterstitial(CBLocation location) => interstitials.Contains(location);

        public static void cacheRewardedVideo(CBLocation location)
        {
            Debug.Log("Chartboost: caching rewarded video at " + location);
            Engine.NextFrame(() =>
            {
                videos.Add(location);
                didCacheRewardedVideo?.Invoke(location);
            });
        }

        public static void cacheInterstitial(CBLocation location)
        {
            Debug.Log("Chartboost: caching interstitial at " + location);
            Engine.NextFrame(() =>
            {
                interstitials.Add(location);
                didCacheInterstitial?.Invoke(location);
            });
        }

        public static void showRewardedVideo(CBLocation location)
        {
            if (!videos.Remove(location)) return;
            Debug.Log("Chartboost: rewarded video shown at " + location);
            // The reward passed is always 1 here, whereas the SDK passes the amount set for the
            // location.
            didCompleteRewardedVideo?.Invoke(location, 1);
            didCloseRewardedVideo?.Invoke(location);
        }

        public static void showInterstitial(CBLocation location)
        {
            if (!interstitials.Remove(location)) return;
            Debug.Log("Chartboost: interstitial shown at " + location);
            didCloseInterstitial?.Invoke(location);
        }
    }
}
