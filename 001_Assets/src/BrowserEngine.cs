/*
 * Hosts a `UniWebView` sized to this `UIWidget`'s on-screen rectangle. `Open` creates the view,
 * sets its insets and starts loading. A small state machine defers `Close` while a page is
 * loading: the close then happens in the load-complete or should-close callback. The completion
 * callback runs at most once per `Close`, and subclasses react through the virtual message and
 * loading hooks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(UIWidget))]
public class BrowserEngine : MonoBehaviour
{
	private enum State
	{
		Init,
		Loading,
		Done,
		Close
	}

	public Camera Camera {
		get {
			return targetCamera;
		}
		set {
			targetCamera = value;
		}
	}

	[SerializeField]
	private Camera targetCamera;

	private State state = State.Init;
	private System.Action completion;
	private UniWebView webView;

	public UniWebView CreateWebView()
	{
		var gameObject = new GameObject();
		gameObject.transform.SetParent(transform);
		UniWebView webView = gameObject.AddComponent <UniWebView>();

		webView.immersiveMode = false;

		webView.OnReceivedMessage += OnReceivedMessage;
		webView.OnLoadComplete += OnLoadComplete;
		webView.OnWebViewShouldClose += OnWebViewShouldClose;
		webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
		webView.loadOnStart = true;

		return webView;
	}

	public void Open(string url)
	{
		OnStartedLoading();

		webView = CreateWebView();
		var uiWidget = GetComponent<UIWidget>();
		var corners = uiWidget.worldCorners;
		// NGUI `worldCorners` are bottom-left, top-left, top-right, bottom-right, so index 0 is
		// bottom-left and index 2 is top-right, despite the `pos3` name.
		var pos0 = targetCamera.WorldToScreenPoint(corners[0]);
		var pos3 = targetCamera.WorldToScreenPoint(corners[2]);
		// Screen coordinates start at the bottom-left, so the insets are top = height − top-right
		// y, left = bottom-left x, bottom = bottom-left y, right = width − top-right x. For a
		// 1080×1920 screen with corners at (40,100) and (1040,1800), this gives 120, 40, 100, 40.
		webView.insets = new UniWebViewEdgeInsets(
			(int)(Screen.height - pos3.y), (int)(pos0.x), (int)(pos0.y), (int)(Screen.width - pos3.x));

		state = State.Loading;
		webView.url = url;
		webView.Load();
	}

	/// <summary>
	/// Reuses the view made by `Open`, so `Open` must have run first.
	/// </summary>
	public void Load(string url)
	{
		OnStartedLoading();
		state = State.Loading;
		webView.url = url;
		webView.Load();
	}

	public void Hide()
	{
		webView.Hide();
	}

	public void Show()
	{
		webView.Show();
	}

	public bool IsShow {
		get {
			return webView != null && webView.isActiveAndEnabled;
		}
	}

	public bool CanGoBack {
		get {
			return webView != null && webView.CanGoBack();
		}
	}

	public void GoBack()
	{
		if (webView != null && webView.CanGoBack()) {
			webView.GoBack();
		}
	}

	public void Close(System.Action completion = null)
	{
		this.completion = completion;
		// A close requested mid-load is only recorded, and it is carried out when the load reports
		// back.
		if (state == State.Loading) {
			state = State.Close;
		} else {
			CloseCore();
		}
	}

	private void CloseCore()
	{
		if (webView != null) {
			webView.Hide();

			webView.OnReceivedMessage -= OnReceivedMessage;
			webView.OnLoadComplete -= OnLoadComplete;
			webView.OnWebViewShouldClose -= OnWebViewShouldClose;
			webView.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;

			Destroy(webView.gameObject);
			webView = null;
		}

		InvokeCompletion();
	}
		
			
	protected virtual void OnReceivedMessage(string command, Dictionary<string, string> parameters)
	{
	}

	protected virtual void OnStartedLoading()
	{
	}

	protected virtual void OnFinishedLoading()
	{
	}

	// receive internal messages from unity

	private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
	{
		OnReceivedMessage(message.path, message.args);
	}

	private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
	{
		// A pending close wins over the load result, and `OnFinishedLoading` still runs
		// afterwards.
		if (state == State.Close) {
			CloseCore();
		} else if (success == true) {
			state = State.Done;
			webView.Show();
		} else {
			state = State.Done;
			Debug.Log("Something wrong in webview loading: " + errorMessage);
			// On failure the completion runs but the view stays, so a later `Close` finds no
			// completion left to call.
			InvokeCompletion();
		}
		OnFinishedLoading();
	}

	protected virtual bool OnWebViewShouldClose(UniWebView webView)
	{
		if (state == State.Close) {
			CloseCore();
			return true;
		}
		return false;
	}

	private void OnEvalJavaScriptFinished(UniWebView webView, string result)
	{
	}

	private UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
	{
		var uiWidget = GetComponent<UIWidget>();
		var corners = uiWidget.worldCorners;
		var camera = uiWidget.anchorCamera;
		var pos0 = camera.WorldToScreenPoint(corners[0]);
		var pos2 = camera.WorldToScreenPoint(corners[2]);
		return new UniWebViewEdgeInsets(
			(int)(Screen.height - pos2.y), (int)(pos0.x), (int)(pos0.y), (int)(Screen.width - pos2.x));
	}

	private void InvokeCompletion()
	{
		if (completion != null) {
			completion();
			// The callback is cleared after running, so it fires only once.
			completion = null;
		}
	}
}
