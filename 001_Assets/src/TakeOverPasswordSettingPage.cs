/*
 * Lets the player set a password for account takeover. On the first prepare it caches the three
 * setting rows, registers the page as a part and shows the migration code. It also subscribes so
 * that both password fields are cleared each time the page is prepared. OnSettingPassword checks
 * the inputs locally and shows the first error in a popup. If the inputs pass, it sends both
 * values in a SavePasswordRequest. Once the request succeeds and the confirmation popup is closed,
 * it clears the fields and goes back.
 */
using API;
using System.Text.RegularExpressions;
using UniRx;
using UnityEngine;

public class TakeOverPasswordSettingPage : ObservablePage
{
	private Transform takeOverCodeTransform;

	private Transform passwordTransform;

	private Transform confirmPasswordTransform;

	public void Prepare()
	{
		base.Prepare();
	}

	protected override void PrepareOnce()
	{
		UseBackground("MyPage/Common");
		// Must come before PrepareSetting, which reads the cached transforms.
		PrepareTransformCache();
		PreparePart();
		PrepareSetting();
	}

	protected void PrepareTransformCache()
	{
		takeOverCodeTransform = base.transform.Find("ModelChangeSetting/Setting/Code");
		passwordTransform = base.transform.Find("ModelChangeSetting/Setting/Password1");
		confirmPasswordTransform = base.transform.Find("ModelChangeSetting/Setting/Password2");
	}

	protected void PreparePart()
	{
		// Both positions are local offsets converted to world space: 1000 units to the right of
		// the page, and the page's own origin.
		AddPart(base.transform.gameObject, base.transform.TransformPoint(new Vector3(1000f, 0f, 0f)), base.transform.TransformPoint(Vector3.zero));
	}

	private void PrepareSetting()
	{
		takeOverCodeTransform.Find("Number").GetComponent<UILabel>().text = Account.Instance.MigrationCode;
		UIInput passwordInput = passwordTransform.Find("Password/Text").GetComponent<UIInput>();
		UIInput confirmPasswordInput = confirmPasswordTransform.Find("Password/Text").GetComponent<UIInput>();
		// This subscription runs on every prepare, so the page never reopens with old input left
		// in it.
		OnPrepareAsObservable().Subscribe(delegate
		{
			passwordInput.value = string.Empty;
			confirmPasswordInput.value = string.Empty;
		});
	}

	public void OnSettingPassword()
	{
		UIInput passwordInput = passwordTransform.Find("Password/Text").GetComponent<UIInput>();
		UIInput confirmPasswordInput = confirmPasswordTransform.Find("Password/Text").GetComponent<UIInput>();
		string value = passwordInput.value;
		string value2 = confirmPasswordInput.value;
		string text = ValidatePassword(value, value2);
		// An empty result from ValidatePassword means every rule passed.
		if (!string.IsNullOrEmpty(text))
		{
			Popup.Instance.Message(text);
			return;
		}
		Requester requester = new Requester();
		SavePasswordRequest savePasswordRequest = new SavePasswordRequest();
		savePasswordRequest.Password = value;
		savePasswordRequest.PasswordConfirmation = value2;
		requester.Add(savePasswordRequest).Done(delegate(Response res)
		{
			// The fields are cleared and the page left only after the popup's Done fires.
			Popup.Instance.Message("パスワードを設定しました").Done(delegate
			{
				passwordInput.value = string.Empty;
				confirmPasswordInput.value = string.Empty;
				Page.manager.OnBackTap();
			});
		});
		requester.Start();
	}

	/// <summary>
	/// Rules are checked in order and the first failure wins: both filled, both ASCII letters and
	/// digits only, then at least one digit, then at least one letter, then a match. For example,
	/// "abc123" and "abc124" pass the first four checks and fail the match.
	/// </summary>
	private string ValidatePassword(string inputPassword, string inputConfirmPassword)
	{
		if (string.IsNullOrEmpty(inputPassword) || string.IsNullOrEmpty(inputConfirmPassword))
		{
			return "パスワードを入力してください";
		}
		string pattern = "^[0-9A-Za-z]+$";
		if (!Regex.IsMatch(inputPassword, pattern) || !Regex.IsMatch(inputConfirmPassword, pattern))
		{
			return "パスワードは英数字のみで入力してください";
		}
		// Only the first value is checked for a digit and a letter, because the final check
		// requires the two values to be equal.
		if (!Regex.IsMatch(inputPassword, "[0-9]"))
		{
			return "パスワードは少なくとも1つの数字を含む必要があります";
		}
		if (!Regex.IsMatch(inputPassword, "[a-zA-Z]"))
		{
			return "パスワードは少なくとも1つのアルファベットを含む必要があります";
		}
		if (inputPassword != inputConfirmPassword)
		{
			return "入力したパスワードが一致していません";
		}
		return string.Empty;
	}
}
