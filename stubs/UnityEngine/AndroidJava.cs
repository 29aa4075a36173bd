// Stand-in for UnityEngine: the Android Java bridge. The Android runtime is absent: calls do nothing,
// except the game's billing plugin, which answers as a store with no purchase made: every purchase is
// cancelled, unless a test's own call has set the one product the store sells once (PurchasableProductId).
// The store signs the purchase data of the receipts it issues with its own private key (SHA256withRSA, as Google Play
// signs with the app's key pair); the server stand-in holds only the public key.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		static readonly string PURCHASE_PLUGIN = "jp.co.beltedor.plugins.purchase.PurchasePlugin";

		static readonly string STORE_KEY = "MIIEvAIBADANBgkqhkiG9w0BAQEFAASCBKYwggSiAgEAAoIBAQCn2W1DgXqpsXrDHtZ/MGVkStMV/0fQtvx1tZDRoUplpI28yQiHcsVeIWzS7s7AW42zZaViO9zYHTR5ZFICEe7pYSav1mavFQukq1gS3icf5rJt5vXixWHwGWew7OtoCY4EO5APRi41dwa31yeFadSdeh6T89TEPq0orOvifTuBpupRlzY9uU0TqJHEJIMgQrsLjCSy34EJgu3sCXcUB4+tXy0cYM1uKQU7yMip9H/npJ3Q+8e5DAIVtsSoqh+/3K0CrooZlLcsIHN9h+KJBbAq7vWWSmT6z6RCrH6u4elU4JGz/PLil0QQwyXeP83j9WAM6X8kvSH59toz3r3l2F69AgMBAAECggEADcXD9umNaJYlBhSmMgqFD00qc+AeAuy422m6B9FtuthdPvPZ7M9IjZg9hzNMKLF6d5FsGBrkXKFM2HcYWY4iJekwVPZJN62I5oqer/GlkTMLSgRNAb4DcsGK5hQSntdF3WgLwo0WJpHtLbGMTyCnbwKBts8nkrC34aIKuutesh0feTsLrEbryf6d3FLVKdn1CLIEzTODoFNJICs39Y8n+PrrUZDde7kFEhFUnh6Q65+E/fY+Tgd0WHru1LTsz2UJ/NU0+/nfBmsiLtFOeMTb7bve7xUSsFWROniyijUVEovGFAitb0+Q6w/69qbpY2QcQqva1jGPmcew1izNvZSnewKBgQDfSavELdVH4qwySmuspKMIFkXdQ8SOMp0bMSy3KL1AXBKE/FoOcUsXq1ZXoebn/tisiIzLVnrkDNeeYnfkudMnhuKavK0Tr2IhKG8PbgtP2++1ALeaQk18oRGYZawGFT1dyti27mWPwjM5+/MC3+SoRI0ykTj9C4PwrNszGofDHwKBgQDAcI5nmOVHV/Sk1wUmhfLS/VFAl5Q1bHqwUClRRSQCbYLRYE8m7kaNLqVMqbzBxQYWZHxl4+Y+DXnmqo+PlHsXL+ddWOmvhIsRtby3rk1X+SA2FuTmH00GF1ZxIfo/hrhhpSwRG/f+x60UJvQT6OHqCnq+HRoKckd3ZiKoE8aeowKBgF1+Kma1TjWQSsuv74/VS9JKCSzRgE6OEMxe9bsnWr7FDpgSVd7wPyIFAt0klFuVkMIFVvaZGlG8stfFoS/rQuetCdsCn3G7oNoDZSVPzXq9u4vNZhM4KdvCUWy/PZ06bXyFP+KwxWPBS9O+lA0jFEoEkh6XQgZqOO+gYRPvyuK/AoGAUkVMfDm/e7q8mmRajVeislUeEZE8CYLxCMOchmQauvb6gGy+KhSgEOeqP5YpXmXO7m/TRvQhkNHOFbFBYs7FuOn/7cZ/UUxG8DFUFurrofqdrMIo5cDn+vyrNf6ir9n2pbgpmL7uTPwsoHruyjw7qQUF6JUkdubYatE9a8HYniUCgYBXf+9DydKDS8ZasQpVmx1rYkTVZ8KXK/4kmqENQ7iwCmkkLIFltZXsRHM2INZqOgVjYmwQ68uJ6wW5DZjXnGVRS3DSQSBM4zL0ai469WOhgXHRHetUFTM69XBv85HWyCxpN/WKZCi03Y/MW4R/QrrFw84ZKJo0qqKL/Tx754Wvrw==";

		readonly string className;

		public static string PurchasableProductId;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		string receiver;

		public void Call(string methodName, params object[] args)
		{
			if (className != PURCHASE_PLUGIN) {
				return;
			}
			if (methodName == "prepare") {
				receiver = (string)args[0];
				Answer("OnComplete", string.Empty);
			} else if (methodName == "purchase" && PurchasableProductId != null && PurchasableProductId == (string)args[0]) {
				PurchasableProductId = null;
				string data = string.Format("{{\"orderId\":\"GPA.{0}\",\"productId\":\"{1}\",\"purchaseState\":0,\"developerPayload\":\"{2}\"}}",
					Guid.NewGuid().ToString("N"), args[0], args[1]);
				Answer("OnComplete", System.Text.Json.JsonSerializer.Serialize(new { receipt = data, signature = Sign(data) }));
			} else if (methodName == "purchase") {
				Answer("OnFail", "5");
			}
		}

		// The store's signature of the purchase data, with the key that only the store holds.
		static string Sign(string data)
		{
			using (var rsa = RSA.Create()) {
				rsa.ImportPkcs8PrivateKey(Convert.FromBase64String(STORE_KEY), out _);
				return Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(data), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
			}
		}

		void Answer(string method, string value)
		{
			var target = GameObject.Find(receiver);
			if (target != null) {
				target.SendMessage(method, value);
			}
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Nothing<T>();
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Nothing<T>();
		}

		public T Get<T>(string fieldName)
		{
			return Nothing<T>();
		}

		public T GetStatic<T>(string fieldName)
		{
			return Nothing<T>();
		}

		// Java objects come back as inert objects, everything else as its default.
		static T Nothing<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject)) {
				return (T)(object)new AndroidJavaObject("");
			}
			if (typeof(T) == typeof(AndroidJavaClass)) {
				return (T)(object)new AndroidJavaClass("");
			}
			return default(T);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
			: base(className)
		{
		}
	}
}
