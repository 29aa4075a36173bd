// Stand-in for the Bugsnag Unity notifier: keeps the release stage, context and metadata tabs; no error reports are sent anywhere.
using System.Collections.Generic;

public static class Bugsnag
{
	static readonly Dictionary<string, Dictionary<string, string>> tabs = new Dictionary<string, Dictionary<string, string>>();

	public static string ReleaseStage { get; set; }

	public static string Context { get; set; }

	public static void AddToTab(string tabName, string attributeName, string attributeValue)
	{
		Dictionary<string, string> tab;
		if (!tabs.TryGetValue(tabName, out tab)) {
			tab = new Dictionary<string, string>();
			tabs[tabName] = tab;
		}
		tab[attributeName] = attributeValue;
	}
}
