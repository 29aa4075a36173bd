using UnityEngine;
using System;

/// <summary>
/// 端末に保存するアカウント情報
/// </summary>
public class Account : Singleton<Account> {
	public enum DeviceType {
		IOS = 1,
		Android = 2
	}

	private static readonly string ID_KEY              = "account_id";
	private static readonly string SECRET_KEY          = "account_secret";
	private static readonly string REGISTRATION_ID_KEY = "account_registration_id";

	public string Id { get; set; }

	public string Secret { get; set; }

	public string RegistrationId { get; set; }

	public string MigrationCode { get; set; }

	public int AmountOfMonth { get; set; }

	public bool IsReviewer { get; set; }

	public bool IsLocked { get; private set; }

	public Account() {
		Id             = PlayerPrefs.GetString(ID_KEY, string.Empty);
		Secret         = PlayerPrefs.GetString(SECRET_KEY, string.Empty);
		RegistrationId = PlayerPrefs.GetString(REGISTRATION_ID_KEY, string.Empty);
	}

	public bool IsSignUp {
		get { return !string.IsNullOrEmpty(Id) && !string.IsNullOrEmpty(Secret); }
	}

	public DeviceType Device {
		get { return DeviceType.Android; }
	}

	public string PlatformName {
		get { return "Google Play ゲーム"; }
	}

	public string DeviceIdHash {
		get { return Singleton<ConvertUtil>.Instance.EncodeMD5(SystemInfo.deviceUniqueIdentifier); }
	}

	public string HashedId {
		get { return Singleton<ConvertUtil>.Instance.EncodeMD5(Id); }
	}

	public string GenerateGuid() {
		return Guid.NewGuid().ToString();
	}

	public void Lock() {
		IsLocked = true;
	}

	public void UnLock() {
		IsLocked = false;
	}

	public void Save() {
		PlayerPrefs.SetString(ID_KEY, Id);
		PlayerPrefs.SetString(SECRET_KEY, Secret);
		PlayerPrefs.SetString(REGISTRATION_ID_KEY, RegistrationId);
		PlayerPrefs.Save();
	}
}
