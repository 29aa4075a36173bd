// Stand-in for UniWebView: UniWebViewMessage, a uniwebview://path?key=value URL split into path and arguments.
using System;
using System.Collections.Generic;

public struct UniWebViewMessage
{
	internal const string Scheme = "uniwebview";

	public UniWebViewMessage(string rawMessage)
	{
		this.rawMessage = rawMessage;
		scheme = Scheme;
		path = "";
		args = new Dictionary<string, string>();

		string rest = rawMessage.Substring(Scheme.Length + 3);
		int query = rest.IndexOf('?');
		path = Uri.UnescapeDataString(query < 0 ? rest : rest.Substring(0, query));
		if (query < 0) {
			return;
		}
		foreach (string pair in rest.Substring(query + 1).Split('&')) {
			if (pair.Length == 0) {
				continue;
			}
			int eq = pair.IndexOf('=');
			string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
			string value = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
			args[key] = value;
		}
	}

	public string rawMessage { get; private set; }

	public string scheme { get; private set; }

	public string path { get; private set; }

	public Dictionary<string, string> args { get; private set; }
}
