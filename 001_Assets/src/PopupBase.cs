using Promises;
using UnityEngine;

/// <summary>
/// 画面内のオブジェクトをポップアップとして出し入れする(MonoBehaviourではない)
/// </summary>
public abstract class PopupBase {
	protected abstract Transform PopupTransform { get; }

	protected Promise Show() {
		var deferred = new Deferred();
		PopupTransform.gameObject.SetActive(true);
		return deferred.Resolve();
	}

	protected Promise Hide() {
		var deferred = new Deferred();
		PopupTransform.gameObject.SetActive(false);
		return deferred.Resolve();
	}
}
