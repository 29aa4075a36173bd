// Stand-in for UniWebView: a web view that renders nothing; it fetches pages over HTTP, keeps a back history and turns uniwebview:// URLs into messages.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedMessageDelegate OnReceivedMessage;
	public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;

	public string url;
	public bool loadOnStart;
	public bool immersiveMode = true;

	readonly List<string> history = new List<string>();
	bool loading;

	public UniWebViewEdgeInsets insets { get; set; } = new UniWebViewEdgeInsets(0, 0, 0, 0);

	void Start()
	{
		if (loadOnStart && !loading && history.Count == 0) {
			Load();
		}
	}

	public void Load()
	{
		Load(url);
	}

	public void Load(string aUrl)
	{
		if (aUrl != null && aUrl.StartsWith(UniWebViewMessage.Scheme + "://")) {
			if (OnReceivedMessage != null) {
				OnReceivedMessage(this, new UniWebViewMessage(aUrl));
			}
			return;
		}
		url = aUrl;
		loading = true;
		StartCoroutine(Fetch(aUrl));
	}

	IEnumerator Fetch(string aUrl)
	{
		string error = null;
		if (string.IsNullOrEmpty(aUrl)) {
			error = "no url";
		} else {
			var www = new WWW(aUrl);
			yield return www;
			error = www.error;
		}
		loading = false;
		bool success = string.IsNullOrEmpty(error);
		if (success && (history.Count == 0 || history[history.Count - 1] != aUrl)) {
			history.Add(aUrl);
		}
		if (OnLoadComplete != null) {
			OnLoadComplete(this, success, error);
		}
	}

	public void Show()
	{
	}

	public void Hide()
	{
	}

	public bool CanGoBack()
	{
		return history.Count > 1;
	}

	public void GoBack()
	{
		if (!CanGoBack()) {
			return;
		}
		history.RemoveAt(history.Count - 1);
		string previous = history[history.Count - 1];
		history.RemoveAt(history.Count - 1);
		Load(previous);
	}
}

public struct UniWebViewEdgeInsets
{
	public int top;
	public int left;
	public int bottom;
	public int right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}

public enum UniWebViewOrientation
{
	Portrait,
	LandScape,
}
