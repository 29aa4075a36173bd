using System;
using Promises;
using UniRx;
using UnityEngine;

/// <summary>
/// 利用規約のポップアップ
/// 閉じるとPromiseが解決する(IsOpenCloseButtonがfalseなら同意ボタンでのみ閉じる)
/// </summary>
public class TermsOfServicePopup : SingletonMonoBehaviour<TermsOfServicePopup> {
	private Deferred deferred;

	private GameObject Window {
		get { return transform.Find("Window").gameObject; }
	}

	public Promise Open(bool IsOpenCloseButton) {
		if (deferred == null) {
			deferred = new Deferred();
		}

		transform.Find("Window/Title").GetComponent<UILabel>().text = "利用規約";
		var agreeButton = transform.Find("Window/AgreeButton").GetComponent<UIButton>();
		agreeButton.transform.Find("Label").GetComponent<UILabel>().text = "同意する";
		EventDelegate.Set(agreeButton.onClick, OnCloseTap);
		var closeButton = transform.Find("Window/CloseButton").GetComponent<UIButton>();
		closeButton.gameObject.SetActive(IsOpenCloseButton);
		EventDelegate.Set(closeButton.onClick, OnCloseTap);
		Window.SetActive(true);

		return deferred;
	}

	/// <summary>
	/// 開いて、閉じた時に一度流れる
	/// </summary>
	public IObservable<UniRx.Unit> OpenAsObservable(bool IsOpenCloseButton) {
		return Observable.Create<UniRx.Unit>(observer => {
			Open(IsOpenCloseButton).Done(() => {
				observer.OnNext(UniRx.Unit.Default);
				observer.OnCompleted();
			});
			return Disposable.Empty;
		});
	}

	public void OnCloseTap() {
		Window.SetActive(false);
		var current = deferred;
		deferred = null;
		if (current != null) {
			current.Resolve();
		}
	}
}
