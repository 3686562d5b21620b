/*
 * Per-object front for the shared ad backends: it finds the Backends component by scene path,
 * forwards availability queries and show requests to it, and re-raises its availability-change
 * events through its own public actions. Awake must run before Start, because Start subscribes to
 * the reference that Awake looks up, and OnDestroy removes the same handlers.
 */
using System;
using UnityEngine;

namespace Backend {
    public class AdClient : MonoBehaviour
    {
        public Action<bool> OnRewardedVideoChanged;
        public Action<bool> OnInterstitialChanged;

        Backends backends;

        public bool HasRewardedVideo {
            get {
                return backends.HasRewardedVideo;
            }
        }

        public bool HasInterstitial {
            get {
                return backends.HasInterstitial;
            }
        }

        void Awake() {
            // This is an absolute path lookup, so a root object named Backends with a Backends
            // component must exist, or every later use of backends throws.
            backends = transform.Find("/Backends").GetComponent<Backends>();
        }

        void Start() {
            backends.OnRewardedVideoChanged += OnRewardedVideoChangedDelegate;
            backends.OnInterstitialChanged += OnInterstitialChangedDelegate;
        }

        /// <summary>
        /// Relays to this client's subscribers; the null check keeps it from throwing when none are
        /// attached.
        /// </summary>
        void OnRewardedVideoChangedDelegate(bool hasRewardedVideo) {
            if (OnRewardedVideoChanged != null) {
                OnRewardedVideoChanged(hasRewardedVideo);
            }
        }

        void OnInterstitialChangedDelegate(bool hasInterstitial) {
            if (OnInterstitialChanged != null) {
                OnInterstitialChanged(hasInterstitial);
            }
        }

        void OnDestroy() {
            backends.OnRewardedVideoChanged -= OnRewardedVideoChangedDelegate;
            backends.OnInterstitialChanged -= OnInterstitialChangedDelegate;
        }

        public void ShowRewardedVideo(Action completedCallback, Action closedCallback = null) {
            Debug.Log("ShowRewardedVideo");
            backends.ShowRewardedVideo(completedCallback, closedCallback);
        }

        public void ShowInterstitial() {
            Debug.Log("ShowInterstitial");
            backends.ShowInsterstitial();
        }

    }
}
