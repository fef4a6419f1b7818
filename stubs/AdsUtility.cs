// Stand-in for the ad network's plug-in: each call prints what it would show or do, and a rewarded
// video is reported as watched to the end.
using UnityEngine;

public interface RewardedVideoListenrer {
    void RewardedVideoComplete();
}

public enum BigBannerPosition { Right }

public static class AdsUtility {
    public static void showAd() {
        Debug.Log("Ad: interstitial shown");
    }

    public static void hideBanner() {
        Debug.Log("Ad: banner hidden");
    }

    public static void showBigBanner(BigBannerPosition position) {
        Debug.Log("Ad: big banner shown at " + position);
    }

    public static void hideBigBanner() {
        Debug.Log("Ad: big banner hidden");
    }

    public static void openRateApp() {
        Debug.Log("Store: rate page opened");
    }

    public static void showRewardedVideo(RewardedVideoListenrer listener) {
        Debug.Log("Ad: rewarded video watched to the end");
        listener.RewardedVideoComplete();
    }
}
