/*
 * Wraps AppLovin ad calls and reports interstitial outcomes through InterstitialViewCompleteEvent.
 * Start registers this GameObject by name for SDK callbacks, initializes the SDK and preloads an
 * interstitial. ShowInterstitial fires the completion event at once when ads are removed, in the
 * editor, or with nothing preloaded. Otherwise the event fires when the hidden-interstitial
 * callback arrives, which also preloads the next one.
 */
using SelmeRel.WordsWithFam;
using UnityEngine;
using UnityEngine.Events;

namespace SelmeRel {
    public class AdsManager : MonoBehaviour {

        public UnityEvent VideoAdViewCompleteEvent;
        public UnityEvent VideoAdViewRewardedEvent;
        public UnityEvent InterstitialViewCompleteEvent;
        public static AdsManager singleton;

        // Use this for initialization
        void Start() {
            singleton = this;
            // The SDK delivers its callbacks by message to the GameObject with this name, so
            // renaming it changes where they go.
            AppLovin.SetUnityAdListener(gameObject.name);
            AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
            AppLovin.InitializeSdk();
            AppLovin.PreloadInterstitial(null);
        }

        public void ShowBannerAd() {
            if (WordWithFamSettings.PLAYERSETTINGS_RemoveAds || Application.isEditor) {
                return;
            }
            AppLovin.ShowAd(-50000f, -50000f);
        }

        public void DestroyBannerAd() {
            if (WordWithFamSettings.PLAYERSETTINGS_RemoveAds || Application.isEditor) {
                return;
            }
            AppLovin.HideAd();
        }

        public void ShowInterstitial() {
            if (WordWithFamSettings.PLAYERSETTINGS_RemoveAds || Application.isEditor) {
                InterstitialViewCompleteEvent.Invoke();
                return;
            }
            if (AppLovin.HasPreloadedInterstitial(null)) {
                AppLovin.ShowInterstitial();
            }
            else {
                InterstitialViewCompleteEvent.Invoke();
            }
        }

        /// <summary>
        /// Event names are matched by substring except the load-failure name, which must match
        /// exactly; a failed load triggers another preload.
        /// </summary>
        void onAppLovinEventReceived(string ev) {
            if (ev.Contains("DISPLAYEDINTER")) {
                return;
            }
            else if (ev.Contains("HIDDENINTER")) {
                InterstitialViewCompleteEvent.Invoke();
                AppLovin.PreloadInterstitial(null);
            }
            else if (ev.Contains("LOADEDINTER")) {
                return;
            }
            else if (ev.Equals("LOADINTERFAILED")) {
                AppLovin.PreloadInterstitial(null);
            }
        }
    }
}
