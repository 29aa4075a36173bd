/*
 * Requests a device token from the push notification plugin on the same GameObject and, when it
 * differs from the account's stored registration id, saves it and registers an update request.
 */
using UnityEngine;

/// <summary>
/// プッシュ通知Service.
/// </summary>
public class PushNotificationService : SingletonMonoBehaviour<PushNotificationService>
{
	/// <summary>
	/// 初期化済みフラグ.
	/// </summary>
	static bool isInit;

	/// <summary>
	/// プラグイン.
	/// </summary>
    private PushNotificationPlugin plugin;

	/// <summary>
	/// プラグインProperty.
	/// </summary>
	private PushNotificationPlugin Plugin
	{
		get
		{
            // The component found on first access is cached in the field for later calls.
            return this.plugin ?? (this.plugin = this.GetComponent<PushNotificationPlugin>());
		}
	}

	/// <summary>
	/// 処理開始直前Functionフック.
	/// </summary>
	void Awake()
	{
        // 初回のみ初期化.
		if (isInit) return;
		// The flag is static, so all instances share it and only the first Awake passes the check.
		isInit = true;

		Setting setting = Setting.Instance;
	}

	/// <summary>
	/// 処理終了直前Functionフック.
	/// </summary>
	void OnApplicationQuit()
	{
	}

	/// <summary>
	/// デバイストークン取得リクエスト.
	/// </summary>
	public void RequestDeviceToken() {

        // A token equal to the stored one does nothing, so repeated calls send no request.
        Plugin.Register().Done(deviceToken => {
            // デバイストークンが古い場合、更新リクエスト送信
            if(Account.Instance.RegistrationId != deviceToken) {
                Account.Instance.RegistrationId = deviceToken;
                Account.Instance.Save();
                // The request takes its id from the account after the save.
                var request = new API.UpdateDeviceTokenRequest();
                request.RegistrationId = Account.Instance.RegistrationId;
                RequesterService.Instance.RegisterCommonRequest(request, true);
            }
        });
	}
}
