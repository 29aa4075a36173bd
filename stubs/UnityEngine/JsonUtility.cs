// Stand-in for UnityEngine: JsonUtility (public fields of plain classes).
using System;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		// Empty text gives null; text that is not JSON throws ArgumentException.
		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) {
				return default(T);
			}
			try {
				return JsonSerializer.Deserialize<T>(json, options);
			}
			catch (JsonException e) {
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
		}
	}
}
