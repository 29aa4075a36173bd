// Stand-in for UnityEngine: PlayerPrefs, kept in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// Values are stored with a type mark: "i:", "f:" or "s:".
		static Dictionary<string, string> values;

		static string FilePath {
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Dictionary<string, string> Values {
			get {
				if (values == null) {
					values = Application.persistentDataPath.Length > 0 && File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				}
				return values;
			}
		}

		internal static void ClearCache()
		{
			values = null;
		}

		static bool TryGet(string key, string mark, out string value)
		{
			string stored;
			if (Values.TryGetValue(key, out stored) && stored.StartsWith(mark)) {
				value = stored.Substring(mark.Length);
				return true;
			}
			value = null;
			return false;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = "s:" + value;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string s;
			return TryGet(key, "s:", out s) ? s : defaultValue;
		}

		public static void Save()
		{
			if (values == null || string.IsNullOrEmpty(Application.persistentDataPath)) {
				return;
			}
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}
	}
}
