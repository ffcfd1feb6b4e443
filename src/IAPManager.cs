/*
 * Runs the one-time purchase that removes ads. RemoveBanner requests product data, then buys the
 * non-consumable product in that callback. Success, or an already-owned error, turns ads off
 * through Main.Instance.AdsShow. busyFromTime marks a purchase in progress, and Main's wait screen
 * polls it through IsBusy.
 */
using UnityEngine;

public class IAPManager {

	const string packetNameAndroid = "com.mellenex.multiplicationtable.";
    const string packetNameIos = "com.mellenex.multiplicationtable.";

	const string fullVersionProductId = "full";

    float busyFromTime;

    static IAPManager inst;

    public static IAPManager Instance {
        get {
            if (inst == null) {
                inst = new IAPManager();
                inst.Init();
            }
            return inst;
        }
    }

    void Init() {
		string base64EncodedPublicKey = "YOUR_BASE64_PUBLIC_KEY";
		
		IAP.init (base64EncodedPublicKey);
        busyFromTime = -1;
    }

    /// <summary>
    /// True for at most 30 seconds after RemoveBanner, or until a result resets busyFromTime to -1.
    /// Started at 100 s, it stays busy until 130 s unless a callback ends it first.
    /// </summary>
    public bool IsBusy {
        get {
            if (busyFromTime < 0) {
                return false;
            }

            return busyFromTime + 30.0f > Time.realtimeSinceStartup;
        }
    }

    public void TryToRestore() {
    }

    public void RemoveBanner() {
        var productId = packetNameAndroid + fullVersionProductId;

        busyFromTime = Time.realtimeSinceStartup;

        string[] productsToRequest = new string[] { productId };
        IAP.requestProductData(productsToRequest, productsToRequest, (result) => {
            Banner(productId);
        });
    }

    void RemoveAds() {
        Debug.Log("Purchase success!");
        Main.Instance.AdsShow = false;
        busyFromTime = -1;
    }

    void Banner(string productId) {
        IAP.purchaseNonconsumableProduct(productId, (result, error) => {
            if (result) {
                RemoveAds();
            } else {
                // An error saying the item is already owned counts as success, so earlier buyers
                // also get ads removed.
                if (error.IndexOf("Item Already Owned") >= 0) {
                    RemoveAds();
                } else {
                    busyFromTime = -1;
                }
            }
        });
    }
}
