/*
 * Wraps an Android Java purchase plugin and turns its string callbacks into promises. Prepare
 * creates the Java object and passes it this GameObject's name, and Purchase forwards a product ID
 * and payload. Both requests share one deferred field, which OnComplete and OnFail settle, so only
 * the latest request gets the result. Teardown, also run from OnDestroy, releases the Java object.
 */
using UnityEngine;
using Promises;

/// <summary>
/// 購入プラグイン
/// </summary>
public class PurchasePlugin : MonoBehaviour {

    private Deferred<string> deferred;
    private AndroidJavaObject plugin;

    /// <summary>
    /// プラグイン初期化
    /// </summary>
    public Promise<string> Prepare() {
        this.deferred = new Deferred<string>();
        this.plugin = new AndroidJavaObject("jp.co.beltedor.plugins.purchase.PurchasePlugin");
        this.plugin.Call("prepare", this.name);
        return this.deferred.Promise();
    }

    /// <summary>
    /// プラグイン廃棄
    /// </summary>
    public void Teardown() {
        if(this.plugin == null) {
            return;
        }
        this.plugin.Call("teardown");
        // Clearing the reference makes repeated Teardown calls do nothing and makes Purchase
        // reject until Prepare runs again.
        this.plugin = null;
    }

    void OnDestroy() {
        Teardown();
    }

    /// <summary>
    /// 購入
    /// </summary>
    public Promise<string> Purchase(string productId, string payload) {
        // Replacing the shared deferred means a purchase still pending is no longer settled by
        // later callbacks.
        this.deferred = new Deferred<string>();
        if(this.plugin == null) {
            // Without a prepared plugin the call rejects at once with ErrorCode.Unexpected as its
            // integer text, "0".
            return this.deferred.Reject(((int)ErrorCode.Unexpected).ToString());
        }
        this.plugin.Call("purchase", productId, payload);
        return this.deferred.Promise();
    }

    void OnComplete(string receiptData) {
        if(this.deferred != null) {
            this.deferred.Resolve(receiptData);
        }
    }

    void OnFail(string errorCode) {
        if(this.deferred != null) {
            this.deferred.Reject(errorCode);
        }
    }

    public enum ErrorCode
    {
        Unexpected = 0,
        FuncLimit = 1,
        NoProduct = 2,
        InvalidProduct = 3,
        NoReceipt = 4,
        Cancel = 5,
        Transaction = 6,
    }
}
