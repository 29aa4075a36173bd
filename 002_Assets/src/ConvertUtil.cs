using System;
using System.Security.Cryptography;
using System.Text;

public class ConvertUtil : Singleton<ConvertUtil> {
	public string EncodeMD5(string text) {
		using (var md5 = MD5.Create()) {
			return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
		}
	}

	public string EncodeHMACSHA256(string key, string text) {
		return EncodeHMACSHA256(Encoding.UTF8.GetBytes(key ?? string.Empty), Encoding.UTF8.GetBytes(text ?? string.Empty));
	}

	public string EncodeHMACSHA256(byte[] key, byte[] data) {
		using (var hmac = new HMACSHA256(key)) {
			return ToHex(hmac.ComputeHash(data));
		}
	}

	public string EncodeUrlSafeBase64(string text) {
		return EncodeUrlSafeBase64(Encoding.UTF8.GetBytes(text));
	}

	public string EncodeUrlSafeBase64(byte[] bytes) {
		return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
	}

	public byte[] DecodeUrlSafeBase64(string text) {
		var base64 = text.Replace('-', '+').Replace('_', '/');
		return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
	}

	private static string ToHex(byte[] bytes) {
		var builder = new StringBuilder(bytes.Length * 2);
		foreach (var b in bytes) {
			builder.Append(b.ToString("x2"));
		}
		return builder.ToString();
	}
}
