/*
 * Shows a popup that plays a chosen background track with its title, then restores the previous
 * track once the popup closes. WaitForPopupClose is the entry point: it records the current BGM
 * and opens the popup, which switches playback. It then waits for the first close event, replays
 * the recorded track and destroys the popup.
 */
using System.Collections;
using UnityEngine;
using UniRx;

/// <summary>
/// 楽曲再生ポップアップ
/// </summary>
public class BgMusicNowPlayingPopup : PopupComponent
{
	[SerializeField]
	private UILabel BgMusicTitleLabel;

	private BgMusicItem bgMusic;

	private bool inCloseAction;

	/// <summary>
	/// ポップアップを開く
	/// ポップアップを閉じるまで待機する
	/// </summary>
	public static IEnumerator WaitForPopupClose(BgMusicItem bgMusic)
	{
		var popup = PreparePopupPrefab<BgMusicNowPlayingPopup>("MyPage/Prefabs", "BgMusicNowPlayingPopup");

		// BGMを遷移前のものに戻す
		var currentBgm = SingletonMonoBehaviour<AudioService>.Instance.CurrentBGM;

		// Opening switches the BGM, so the previous track has to be read before this call.
		popup.Open(bgMusic);
		yield return popup.OnCloseAsObservable().Take(1).ToYieldInstruction();

		PlayBGM(currentBgm.name);
		Destroy(popup.gameObject);
	}

	public void Open(BgMusicItem bgMusic)
	{
		this.bgMusic = bgMusic;
		PlayBGM(this.bgMusic.AssetName);
		Open();
	}

	public void OnPress()
	{
		// The flag stops repeated presses from closing twice; PrepareOnce resets it.
		if (!this.inCloseAction) {
			this.OnClose();
		}
	}

	private void OnClose()
	{
		inCloseAction = true;
		Close();
	}

	private static void PlayBGM(string assetName)
	{
		SingletonMonoBehaviour<AudioService>.Instance.StopBGM();
		Page.ResumeBGM(assetName);
	}

	protected override void PrepareOnce()
	{
		BgMusicTitleLabel.text = this.bgMusic.Name;
		inCloseAction = false;
		SetBackKey(OnClose);
		PrepareBG();
	}

	private void PrepareBG()
	{
		var backgroundSprite = transform.Find ("PopUp/PopUpBG/BG").GetComponent<UI2DSprite>();
		string fileName = "BgMusicNowPlayingPopupBG";
		string filePath = string.Format("Sprites/Common/{0}", fileName);
		// Skips the fetch when the background already shows this sprite.
		if (backgroundSprite.sprite2D != null && backgroundSprite.sprite2D.name == fileName) {
			return;
		}
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(filePath);
		SingletonMonoBehaviour<ResourceService>.Instance.Fetch().Done(() =>
		{
			backgroundSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(filePath);
		});
	}
}
