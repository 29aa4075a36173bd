using UnityEngine;

/// <summary>
/// プレイヤーのアイコンを長押しすると、そのプレイヤーの情報ページを開く
/// </summary>
public class LongTapPlayerInfomationComponent : MonoBehaviour {
	/// <summary>
	/// 長押しとみなす秒数
	/// </summary>
	public float duration = 0.5f;

	private string userId;
	private bool showGuildDetailButton;
	private bool isPressed;
	private float pressedTime;

	/// <summary>
	/// showGuildDetailButtonなら情報ページにギルド詳細ボタンを出す
	/// </summary>
	public void Prepare(string userId, bool showGuildDetailButton) {
		this.userId = userId;
		this.showGuildDetailButton = showGuildDetailButton;
	}

	private void OnPress(bool pressed) {
		isPressed = pressed && !string.IsNullOrEmpty(userId);
		pressedTime = 0f;
	}

	private void Update() {
		if (!isPressed) {
			return;
		}
		pressedTime += Time.deltaTime;
		if (pressedTime >= duration) {
			isPressed = false;
			ShowPlayerInformation();
		}
	}

	private void OnDisable() {
		isPressed = false;
	}

	private void ShowPlayerInformation() {
		var request = new API.PlayerDetailRequest();
		request.Id = userId;
		API.Requester.StartWith(request).Done(res => {
			var detail = new PlayerDetail((API.PlayerDetailResponse)res);
			var page = PlayerInformationPage.Create(detail, showGuildDetailButton);
			Page.ChangePageAdditive(page);
		});
	}
}
