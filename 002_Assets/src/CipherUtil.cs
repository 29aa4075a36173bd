using System;
using System.Security.Cryptography;
using System.Text;

public class CipherUtil : Singleton<CipherUtil> {
	private static readonly string DEFAULT_KEY_SOURCE = "CipherUtil";

	private const int IV_LENGTH = 16;

	public byte[] GenerateKey(string source) {
		return Encoding.UTF8.GetBytes(source);
	}

	public byte[] DecryptAES256CBC(byte[] data) {
		return DecryptAES256CBC(GenerateKey(Singleton<ConvertUtil>.Instance.EncodeMD5(DEFAULT_KEY_SOURCE)), data);
	}

	public byte[] DecryptAES256CBC(byte[] key, byte[] data) {
		using (var aes = Aes.Create()) {
			aes.Key = key;
			var iv = new byte[IV_LENGTH];
			Array.Copy(data, iv, IV_LENGTH);
			return aes.DecryptCbc(new ReadOnlySpan<byte>(data, IV_LENGTH, data.Length - IV_LENGTH), iv, PaddingMode.PKCS7);
		}
	}
}
