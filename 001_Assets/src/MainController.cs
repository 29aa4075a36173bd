using System;

/// <summary>
/// タイトル画面のコントローラー (タイトルに戻るときに切り替わる)
/// </summary>
public class MainController : AppController {
	public override void OnLSWillResume(object parameter, Action<bool> completion) {
		completion(true);
	}

	public override void OnLSResume() {
		ShowRootView();
		var titleManager = TitleManager.Instance;
		titleManager.Prepare();
		titleManager.Regist();
	}

	public override void OnLSStop() {
		HideRootView();
	}
}
