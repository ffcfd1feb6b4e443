// Stand-in for the ad banner plug-in: fetches no ads, keeps whether the banner shows.
using UnityEngine;

public static class AdvertisementHandler {
    public enum AdvSize { BANNER }
    public enum AdvOrientation { VERTICAL }
    public enum Position { TOP, CENTER }
    public enum AnimationInType { SLIDE_IN_LEFT }
    public enum AnimationOutType { SLIDE_OUT_LEFT }
    public enum LevelOfDebug { RELEASE }

    static bool enabled;

    public static bool Shown { get; private set; }

    public static void Instantiate(string publisherId, AdvSize size, AdvOrientation orientation, Position vertical, Position horizontal,
        bool testMode, string testDeviceId, AnimationInType animationIn, AnimationOutType animationOut, LevelOfDebug levelOfDebug) {
        Debug.Log("Ads: " + size + " banner at " + vertical + " " + horizontal);
    }

    public static void EnableAds() {
        enabled = true;
    }

    public static void ShowAds() {
        Shown = enabled;
    }

    public static void HideAds() {
        Shown = false;
    }
}
