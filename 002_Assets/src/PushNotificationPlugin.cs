/*
 * Asks an Android Java plugin to register for push notifications and exposes the outcome as a
 * promise. Register first rejects any unfinished earlier request. It then schedules a call to the
 * Java static register method, passing this GameObject's name, on the current activity's UI
 * thread. OnComplete or OnFail later settle the deferred with the registration ID or the error
 * code.
 */
using UnityEngine;
using Promises;

/// <summary>
/// プッシュ通知プラグイン
/// </summary>
public class PushNotificationPlugin : MonoBehaviour {

    private Deferred<string> registerDeferred;
    
    private bool isRegistrationFinish = false;

    /// <summary>
    /// 登録する
    /// </summary>
    public Promise<string> Register() {
        // 再度レジストレーション時に前回の完了していないプロミスを紐解く
        if(this.registerDeferred != null) {
            this.registerDeferred.Reject("registrationError");
            this.registerDeferred = null;
        }
        
        this.registerDeferred = new Deferred<string>();
        this.isRegistrationFinish = false;

        var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // The name is read here and captured, so the runnable, which runs on the Android UI
        // thread, never touches this component.
        var name = this.name;
        activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>{
            var plugin = new AndroidJavaObject("jp.co.beltedor.plugins.push_notification.PushNotificationPlugin");
            plugin.CallStatic("register", name);
        }));

        return this.registerDeferred.Promise();
    }

    void OnComplete(string registrationId) {
        this.registerDeferred.Resolve(registrationId);
    }

    void OnFail(string errorCode) {
        this.registerDeferred.Reject(errorCode);
    }
}
