using UnityEngine;

/// <summary>
/// お問い合わせのポップアップ
/// メールボタンで問い合わせメールを作る
/// </summary>
public class InquiryPopup : SingletonMonoBehaviour<InquiryPopup> {
	private GameObject Window {
		get { return transform.Find("Window").gameObject; }
	}

	public void Open() {
		transform.Find("Window/Title").GetComponent<UILabel>().text = "お問い合わせ";
		transform.Find("Window/Message").GetComponent<UILabel>().text = "お問い合わせはメールで受け付けております。\nメールを作成しますか？";
		EventDelegate.Set(transform.Find("Window/MailButton").GetComponent<UIButton>().onClick, OnMailTap);
		EventDelegate.Set(transform.Find("Window/CloseButton").GetComponent<UIButton>().onClick, OnCloseTap);
		Window.SetActive(true);
	}

	public void OnMailTap() {
		var player = SingletonMonoBehaviour<UserService>.Instance.Player;
		var mailer = new Mailer("Inquiry");
		mailer.ReplaceTag("body", "{名前}", player != null ? player.Name : string.Empty);
		mailer.ReplaceTag("body", "{機種}", SystemInfo.deviceModel);
		mailer.ReplaceTag("body", "{バージョン}", Setting.Instance.ClientVersion);
		mailer.Send(Setting.Instance.InquiryAddress);
		OnCloseTap();
	}

	public void OnCloseTap() {
		Window.SetActive(false);
	}
}
