using System.Collections.Generic;
using Promises;
using UnityEngine;

/// <summary>
/// 汎用ポップアップ (メッセージ・確認・警告)
/// </summary>
public class Popup : SingletonMonoBehaviour<Popup> {
	public enum ButtonType {
		OK,
		Cancel
	}

	private class Request {
		public string Message;
		public string Title;
		public bool HasCancel;
		public Deferred Deferred;
	}

	private static readonly string PREFAB_PATH = "Prefabs/Popup/Popup";

	private readonly List<Request> requests = new List<Request>();

	private GameObject window;

	private GameObject Window {
		get {
			if (window == null) {
				window = (GameObject)Instantiate(Resources.Load<GameObject>(PREFAB_PATH));
				window.name = "Window";
				window.transform.SetParent(transform, false);
			}
			return window;
		}
	}

	public Promise Message(string message, string title = null) {
		return Enqueue(message, title, false);
	}

	public Promise Alert(string message, string title = null) {
		return Enqueue(message, title ?? "エラー", false);
	}

	public Promise Warn(string message, string title = null) {
		return Enqueue(message, title ?? "警告", false);
	}

	public Promise Confirm(string message, string title = null) {
		return Enqueue(message, title ?? "確認", true);
	}

	public Promise Open(string message, string title = null) {
		return Enqueue(message, title, true);
	}

	public UIButton GetButton(ButtonType type) {
		return Window.transform.Find(type == ButtonType.OK ? "OKButton" : "CancelButton").GetComponent<UIButton>();
	}

	public bool IsOpen {
		get { return requests.Count > 0; }
	}

	public static void Clear() {
		SingletonMonoBehaviour<Popup>.InstanceWith(popup => {
			popup.requests.Clear();
			popup.Refresh();
		});
	}

	private Promise Enqueue(string message, string title, bool hasCancel) {
		var request = new Request {
			Message   = message,
			Title     = title ?? string.Empty,
			HasCancel = hasCancel,
			Deferred  = new Deferred()
		};
		requests.Add(request);
		if (requests.Count == 1) {
			Refresh();
		}
		return request.Deferred;
	}

	private void Refresh() {
		var view = Window;
		if (requests.Count == 0) {
			view.SetActive(false);
			return;
		}
		var request = requests[0];
		view.SetActive(true);
		view.transform.Find("Title").GetComponent<UILabel>().text = request.Title;
		view.transform.Find("Message").GetComponent<UILabel>().text = request.Message;
		var ok = GetButton(ButtonType.OK);
		EventDelegate.Add(ok.onClick, OnOKTap);
		var cancel = GetButton(ButtonType.Cancel);
		cancel.gameObject.SetActive(request.HasCancel);
		EventDelegate.Add(cancel.onClick, OnCancelTap);
	}

	public void OnOKTap() {
		Close(true);
	}

	public void OnCancelTap() {
		Close(false);
	}

	private void Close(bool isOK) {
		if (requests.Count == 0) {
			return;
		}
		var request = requests[0];
		requests.RemoveAt(0);
		Refresh();
		if (isOK) {
			request.Deferred.Resolve();
		} else {
			request.Deferred.Reject();
		}
	}
}
