// Stand-in for the F.O.X (Force Operation X) SDK: FoxPlugin collects event parameters and hands each send to the log; nothing leaves the device.
using System.Collections.Generic;
using UnityEngine;

public class FoxPlugin : MonoBehaviour
{
	static readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

	public static void addParameter(string name, string value)
	{
		parameters[name] = value;
	}

	public static void sendLtv(int cvId, string buid)
	{
		Debug.Log("FOX ltv (not sent): " + cvId + " buid=" + buid + Parameters());
	}

	public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku, string itemName, double price, int quantity, string currency)
	{
		Debug.Log("FOX purchase (not sent): " + eventName + " " + sku + " " + itemName + " " + price + " " + currency + " x" + quantity + Parameters());
	}

	static string Parameters()
	{
		var text = "";
		foreach (KeyValuePair<string, string> pair in parameters) {
			text += " " + pair.Key + "=" + pair.Value;
		}
		parameters.Clear();
		return text;
	}
}

public class FoxAnalyticsSession : MonoBehaviour
{
}
