/*
 * Lazily creates one object whose constructor sets up and enables a top-centre banner through
 * AdvertisementHandler, after which Show and Hide toggle it. The first access to Instance is what
 * starts the ads, so Main's calls to Show or Hide also bring the banner up the first time.
 */
using UnityEngine;

public class AdMobSelector {

    static AdMobSelector inst;

    public static AdMobSelector Instance {
        get {
            if (inst == null) {
                inst = new AdMobSelector();
            }
            return inst;
        }
    }

    /// <summary>
    /// Reached through Instance, which builds only one object on first use and keeps it in the
    /// static field.
    /// </summary>
    public AdMobSelector() {
        StartAndroid();
    }

    static void StartAndroid() {
        AdvertisementHandler.Instantiate(
            "YOUR_ADMOB_PUBLISHER_ID",
            AdvertisementHandler.AdvSize.BANNER,
            AdvertisementHandler.AdvOrientation.VERTICAL,
            AdvertisementHandler.Position.TOP,
            AdvertisementHandler.Position.CENTER,
            false,
            string.Empty,
            AdvertisementHandler.AnimationInType.SLIDE_IN_LEFT,
            AdvertisementHandler.AnimationOutType.SLIDE_OUT_LEFT,
            AdvertisementHandler.LevelOfDebug.RELEASE);

        AdvertisementHandler.EnableAds();
    }

    void StartIOs() {
    }

    public void Hide() {
        AdvertisementHandler.HideAds();
    }

    public void Show() {
        AdvertisementHandler.ShowAds();
    }
}
