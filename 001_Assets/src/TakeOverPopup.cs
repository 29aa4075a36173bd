using Promises;
using UnityEngine;

/// <summary>
/// 引き継ぎコードとパスワードの入力ポップアップ
/// OKで入力を返し、キャンセルで失敗にする
/// </summary>
public class TakeOverPopup : SingletonMonoBehaviour<TakeOverPopup> {
	public class InputInfo {
		public string MigrationCode;
		public string Password;
	}

	private Deferred<InputInfo> deferred;

	private GameObject Window {
		get { return transform.Find("Window").gameObject; }
	}

	private UIInput MigrationCodeInput {
		get { return transform.Find("Window/MigrationCode").GetComponent<UIInput>(); }
	}

	private UIInput PasswordInput {
		get { return transform.Find("Window/Password").GetComponent<UIInput>(); }
	}

	public Promise<InputInfo> Open() {
		if (deferred != null) {
			deferred.Reject();
		}
		deferred = new Deferred<InputInfo>();

		transform.Find("Window/Title").GetComponent<UILabel>().text = "データ引き継ぎ";
		transform.Find("Window/Message").GetComponent<UILabel>().text = "引き継ぎコードとパスワードを入力してください";
		MigrationCodeInput.value = string.Empty;
		PasswordInput.value = string.Empty;
		EventDelegate.Set(transform.Find("Window/OKButton").GetComponent<UIButton>().onClick, OnOKTap);
		EventDelegate.Set(transform.Find("Window/CancelButton").GetComponent<UIButton>().onClick, OnCancelTap);
		Window.SetActive(true);

		return deferred;
	}

	public void OnOKTap() {
		var info = new InputInfo {
			MigrationCode = MigrationCodeInput.value.Trim(),
			Password = PasswordInput.value
		};
		if (string.IsNullOrEmpty(info.MigrationCode) || string.IsNullOrEmpty(info.Password)) {
			Popup.Instance.Message("引き継ぎコードとパスワードを入力してください");
			return;
		}
		Close().Resolve(info);
	}

	public void OnCancelTap() {
		Close().Reject();
	}

	private Deferred<InputInfo> Close() {
		Window.SetActive(false);
		var current = deferred ?? new Deferred<InputInfo>();
		deferred = null;
		return current;
	}
}
