using System;
using Promises;
using UniRx;
using UnityEngine;

/// <summary>
/// プレハブから作るポップアップの基底
/// 初めて開く時にPrepareOnce、開くたびにOnPrepare→表示→OnOpen、閉じるとOnTeardown→非表示→OnClose
/// </summary>
public class PopupComponent : MonoBehaviour {
	private Subject<UniRx.Unit> onPrepare;
	private Subject<UniRx.Unit> onOpen;
	private Subject<UniRx.Unit> onClose;
	private Subject<UniRx.Unit> onTeardown;

	private Action backKeyAction;
	private bool isBackKeyRegistered;

	protected bool isPrepared;

	public bool IsOpen { get; private set; }

	/// <summary>
	/// ポップアップを用意する(開くのはOpen)
	/// 親の下に同じ名前のポップアップがあればそれを使う
	/// 親を省くとマイページのL5(マイページでなければ画面のL5)に置く
	/// </summary>
	public static T PreparePopupPrefab<T>(string path, string name, GameObject parent = null) where T : PopupComponent {
		if (parent == null) {
			parent = Page.manager != null ? Page.manager.L5Object : GameObject.Find("L5");
		}

		var parentTransform = parent.transform;
		for (int i = 0; i < parentTransform.childCount; i++) {
			var child = parentTransform.GetChild(i);
			if (child.name == name) {
				var existing = child.GetComponent<T>();
				if (existing != null) {
					return existing;
				}
			}
		}

		var prefab = Resources.Load<GameObject>(path + "/" + name);
		var go = NGUITools.AddChild(parent, prefab);
		go.name = name;
		go.SetActive(false);
		return go.GetComponent<T>();
	}

	public IObservable<UniRx.Unit> OnPrepareAsObservable() {
		return onPrepare ?? (onPrepare = new Subject<UniRx.Unit>());
	}

	public IObservable<UniRx.Unit> OnOpenAsObservable() {
		return onOpen ?? (onOpen = new Subject<UniRx.Unit>());
	}

	public IObservable<UniRx.Unit> OnCloseAsObservable() {
		return onClose ?? (onClose = new Subject<UniRx.Unit>());
	}

	public IObservable<UniRx.Unit> OnTeardownAsObservable() {
		return onTeardown ?? (onTeardown = new Subject<UniRx.Unit>());
	}

	/// <summary>
	/// 初めて開く時に一度だけ呼ばれる
	/// </summary>
	protected virtual void PrepareOnce() {
	}

	/// <summary>
	/// 開く。開き終わるとPromiseが解決する
	/// </summary>
	public Promise Open() {
		var deferred = new Deferred();
		if (!isPrepared) {
			isPrepared = true;
			PrepareOnce();
		}

		IsOpen = true;
		if (onPrepare != null) {
			onPrepare.OnNext(UniRx.Unit.Default);
		}

		gameObject.SetActive(true);
		RegisterBackKey();

		if (onOpen != null) {
			onOpen.OnNext(UniRx.Unit.Default);
		}
		deferred.Resolve();
		return deferred;
	}

	/// <summary>
	/// 閉じる。閉じ終わるとPromiseが解決する
	/// </summary>
	public Promise Close() {
		var deferred = new Deferred();
		if (!IsOpen) {
			deferred.Resolve();
			return deferred;
		}
		IsOpen = false;
		UnregisterBackKey();

		if (onTeardown != null) {
			onTeardown.OnNext(UniRx.Unit.Default);
		}

		gameObject.SetActive(false);

		if (onClose != null) {
			onClose.OnNext(UniRx.Unit.Default);
		}
		deferred.Resolve();
		return deferred;
	}

	/// <summary>
	/// 演出を待たずに閉じる
	/// </summary>
	public void CloseImmediate() {
		Close();
	}

	/// <summary>
	/// 開いている間のバックキーの処理
	/// </summary>
	protected void SetBackKey(Action action) {
		UnregisterBackKey();
		backKeyAction = action;
		if (IsOpen) {
			RegisterBackKey();
		}
	}

	private void RegisterBackKey() {
		if (backKeyAction == null || isBackKeyRegistered) {
			return;
		}
		SingletonMonoBehaviour<BackKeyService>.Instance.AddHandler(backKeyAction);
		isBackKeyRegistered = true;
	}

	private void UnregisterBackKey() {
		if (!isBackKeyRegistered) {
			return;
		}
		SingletonMonoBehaviour<BackKeyService>.InstanceWith(service => service.RemoveHandler(backKeyAction));
		isBackKeyRegistered = false;
	}

	protected virtual void OnDestroy() {
		UnregisterBackKey();
	}
}
