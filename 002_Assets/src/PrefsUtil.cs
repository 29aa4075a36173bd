using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using UnityEngine;

/// <summary>
/// 端末保存データ (PlayerPrefs) の読み書き
/// 値は MessagePack にして PlayerPrefs に文字列で保存する
/// </summary>
public class PrefsUtil : Singleton<PrefsUtil> {
	private static readonly string GACHA_NEW_KEY                      = "GachaNew";
	private static readonly string FAVORITE_STAMP_KEY                 = "FavoriteStamp";
	private static readonly string FAVORITE_STAMP_SETTING_MISSION_KEY = "FavoriteStampSettingMission";

	/// <summary>
	/// 区分ごとの保存領域
	/// </summary>
	public class Store {
		private readonly string prefix;

		public Store(string name) {
			prefix = string.IsNullOrEmpty(name) ? "Prefs/" : "Prefs/" + name + "/";
		}

		public object GetObjectValue(string key) {
			var text = PlayerPrefs.GetString(prefix + key, string.Empty);
			if (string.IsNullOrEmpty(text)) {
				return null;
			}
			try {
				return API.Requester.Unpack(Convert.FromBase64String(text));
			} catch (FormatException) {
				return null;
			} catch (MessagePackSerializationException) {
				return null;
			}
		}

		public T Get<T>(string key) {
			var value = GetObjectValue(key);
			return value is T ? (T)value : default(T);
		}

		public void Set(string key, object value) {
			if (value == null) {
				Delete(key);
				return;
			}
			PlayerPrefs.SetString(prefix + key, Convert.ToBase64String(API.Requester.Pack(value)));
		}

		public bool ContainsKey(string key) {
			return !string.IsNullOrEmpty(PlayerPrefs.GetString(prefix + key, string.Empty));
		}

		// 空の文字列は消したものとして扱う
		public void Delete(string key) {
			PlayerPrefs.SetString(prefix + key, string.Empty);
		}

		public void Save() {
			PlayerPrefs.Save();
		}
	}

	private readonly Store common = new Store(null);

	public PrefsUtil() {
		QuestData = new Store("Quest");
		EventData = new Store("Event");
	}

	/// <summary>中断したクエストの保存領域</summary>
	public Store QuestData { get; private set; }

	/// <summary>並び順などの設定の保存領域 (Get/Set と同じ領域)</summary>
	public Store SaveData {
		get { return common; }
	}

	/// <summary>イベントの既読などの保存領域</summary>
	public Store EventData { get; private set; }

	public object Get(string key) {
		return common.GetObjectValue(key);
	}

	public int GetInt(string key, int defaultValue) {
		var value = common.GetObjectValue(key);
		return value is int ? (int)value : defaultValue;
	}

	public string GetString(string key) {
		return common.GetObjectValue(key) as string ?? string.Empty;
	}

	public Dictionary<string, T> GetDictionary<T>(string key) {
		var hash = common.GetObjectValue(key) as Dictionary<string, object>;
		if (hash == null) {
			return null;
		}
		var result = new Dictionary<string, T>(hash.Count);
		foreach (var pair in hash) {
			if (pair.Value is T) {
				result[pair.Key] = (T)pair.Value;
			} else if (pair.Value == null) {
				result[pair.Key] = default(T);
			}
		}
		return result;
	}

	public void Set(string key, object value) {
		common.Set(key, value);
	}

	public void Set<T>(string key, Dictionary<string, T> value) {
		common.Set(key, value);
	}

	public void Delete(string key) {
		common.Delete(key);
	}

	public void Save() {
		common.Save();
	}

	#region ガチャの New 表示
	private Dictionary<string, bool> gachaNewMap;

	private Dictionary<string, bool> GachaNewMap {
		get {
			if (gachaNewMap == null) {
				gachaNewMap = GetDictionary<bool>(GACHA_NEW_KEY) ?? new Dictionary<string, bool>();
			}
			return gachaNewMap;
		}
	}

	/// <summary>
	/// まだ見ていないガチャか
	/// </summary>
	public bool IsGachaNew(int gachaId) {
		bool isNew;
		return !GachaNewMap.TryGetValue(gachaId.ToString(), out isNew) || isNew;
	}

	public void SetGachaNew(int gachaId, bool isNew) {
		GachaNewMap[gachaId.ToString()] = isNew;
	}

	public void SaveGachaNew() {
		Set<bool>(GACHA_NEW_KEY, GachaNewMap);
		Save();
	}
	#endregion

	#region お気に入りスタンプ
	public void SaveFavoriteStampData(List<object> stampIds) {
		Set(FAVORITE_STAMP_KEY, stampIds);
		Save();
	}

	/// <summary>
	/// 保存したお気に入りスタンプの並び (未保存なら null)
	/// </summary>
	public List<int> GetFavoriteStampData() {
		var list = common.GetObjectValue(FAVORITE_STAMP_KEY) as List<object>;
		return list == null ? null : list.OfType<int>().ToList();
	}

	public void ClearFavoriteStampData() {
		Delete(FAVORITE_STAMP_KEY);
		Save();
	}

	public bool GetFavoriteStampSettingMissionFlag() {
		return GetInt(FAVORITE_STAMP_SETTING_MISSION_KEY, 0) == 1;
	}

	public void SetFavoriteStampSettingMissionFlag() {
		Set(FAVORITE_STAMP_SETTING_MISSION_KEY, 1);
		Save();
	}

	public void ClearFavoriteStampSettingMissionFlag() {
		Delete(FAVORITE_STAMP_SETTING_MISSION_KEY);
	}
	#endregion
}
