// Stand-in for the store's billing plug-in: answers two seconds later, as a store does, and unpaid. Only a test's
// own call to Answer makes it answer paid or already owned.
using System;
using System.Collections;
using UnityEngine;

public static class IAP {
    public enum StoreAnswer { Unpaid, Paid, AlreadyOwned }

    public static StoreAnswer Answer { get; set; }

    public static void init(string publicKey) {
        Debug.Log("Store: billing started");
    }

    public static void requestProductData(string[] iosProductIds, string[] androidProductIds, Action<string[]> done) {
        Later(() => done(androidProductIds));
    }

    public static void purchaseNonconsumableProduct(string productId, Action<bool, string> done) {
        Later(() => {
            if (Answer == StoreAnswer.Paid) {
                done(true, string.Empty);
            } else {
                done(false, Answer == StoreAnswer.AlreadyOwned ? "Item Already Owned" : "Payment not made");
            }
        });
    }

    static void Later(Action answer) {
        new GameObject("Store").AddComponent<StoreListener>().StartCoroutine("Reply", answer);
    }

    class StoreListener : MonoBehaviour {
        IEnumerator Reply(Action answer) {
            yield return new WaitForSeconds(2f);
            answer();
            Destroy(gameObject);
        }
    }
}
