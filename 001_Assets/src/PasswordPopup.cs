using Promises;
using UniRx;
using UnityEngine;

/// <summary>
/// マルチの部屋のパスワード入力ポップアップ
/// OKで入力したパスワードが返り、キャンセルで棄却される
/// </summary>
public class PasswordPopup : PopupComponent
{
	/// <summary>パスワードの桁数</summary>
	public const int MAX_INPUT = 4;

	[SerializeField] private UIInput passwordInput;
	[SerializeField] private UIButton okButton;
	[SerializeField] private UIButton cancelButton;

	private Deferred<string> deferred;

	public static Promise<string> OpenInputPopup()
	{
		var popup = PreparePopupPrefab<PasswordPopup>("Quest/Prefabs/Multi", "PasswordPopup");
		popup.deferred = new Deferred<string>();
		popup.Open();
		return popup.deferred;
	}

	protected override void PrepareOnce()
	{
		passwordInput.characterLimit = MAX_INPUT;
		passwordInput.validation = UIInput.Validation.Integer;
		okButton.SetOnClick(OnClickOk);
		cancelButton.SetOnClick(OnClickCancel);
		SetBackKey(OnClickCancel);

		OnPrepareAsObservable().Subscribe(_ => {
			passwordInput.value = string.Empty;
		});
	}

	public void OnClickOk()
	{
		var password = passwordInput.value;
		Close();
		Finish(current => current.Resolve(password));
	}

	public void OnClickCancel()
	{
		Close();
		Finish(current => current.Reject());
	}

	private void Finish(System.Action<Deferred<string>> action)
	{
		var current = deferred;
		deferred = null;
		if (current != null) {
			action(current);
		}
	}
}
