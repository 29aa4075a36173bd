// Stand-in for UnityEngine: the Android Java bridge. The Android runtime is absent: calls do nothing,
// except the game's billing plugin, which answers as a store with no purchase made: every purchase is
// cancelled, unless a test's own call has set the one product the store sells once (PurchasableProductId).
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		static readonly string PURCHASE_PLUGIN = "jp.co.beltedor.plugins.purchase.PurchasePlugin";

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
				Answer("OnComplete", string.Format("{{\"orderId\":\"GPA.{0}\",\"productId\":\"{1}\",\"purchaseState\":0,\"developerPayload\":\"{2}\"}}",
					Guid.NewGuid().ToString("N"), args[0], args[1]));
			} else if (methodName == "purchase") {
				Answer("OnFail", "5");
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
