/*
 * Shows a full-screen download page. Once its asset bundles are ready, it places the hero
 * illustrations from a fixed id list, opens the terms-of-service popup and then fetches the
 * remaining resources while a slider and a count label track progress. The id list is queued for
 * fetching before the bundles are prepared, so PrepareMainCharactors can load those sprites
 * afterwards. Download runs only after the popup's observable emits, and the tutorial step
 * advances when the fetch completes.
 */
using UniRx;

/// <summary>
/// データダウンロードページ.
/// </summary>
public class DataDownloadPage : ObservablePage
{
	/// <summary>
	/// Each id becomes a hero illustration bundle path. Entries are matched to the sprites array by
	/// position, so the sprites array must not have more entries than these nine ids.
	/// </summary>
	private static readonly string[] MAIN_CHARACTOR_ILLUST_IDS =
	{
		"131", "000", "001", "132", "133", "134", "135", "201", "202"
	};

	[UnityEngine.SerializeField] private PageWidgets widgets;
	[UnityEngine.SerializeField] private UI2DSprite[] sprites;

	/// <summary>
	/// 準備.
	/// </summary>
	protected override void PrepareOnce()
	{
		// 背景
		this.UseBackground("MyPage/RealmBG");

		// 生成時の描画
		this.UseAssetBundleLoadingView(SingletonMonoBehaviour<TutorialService>.Instance.LoadingParam);

		this.HideHeader();
		this.HideFooter();
		this.HideSubHeader();
		this.HideSubFooter();

		this.OnWillFetchResourceAsObservable()
			.Subscribe(_ =>
			{
				foreach (var charactorId in MAIN_CHARACTOR_ILLUST_IDS)
				{
					SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(
						Unit.GetIllustAssetBundlePath(UnitType.Hero, charactorId)
					);
				}
			});

		this.OnPrepareAssetBundleAsObservable()
			.Subscribe(_ =>
			{
				// メインキャラのイラストを表示
				this.PrepareMainCharactors();

				// ゲージを0表示
				this.SetProgress(0);

				// ポップアップを開いたらダウンロード
				TermsOfServicePopup.Instance.OpenAsObservable(true)
					.Subscribe(__ => this.Download())
					.DisposeWhenTeardown(this);
			});
	}

	/// <summary>
	/// メインキャラクター達を表示する.
	/// </summary>
	private void PrepareMainCharactors()
	{
		if (this.sprites == null)
		{
			return;
		}

		for (var i = 0; i < this.sprites.Length; i++)
		{
			// Sprite i always shows the illustration at the same position i in the id list, so the
			// order of the inspector array decides which hero appears where.
			this.sprites[i].sprite2D =
				SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(
					Unit.GetIllustAssetBundlePath(UnitType.Hero, MAIN_CHARACTOR_ILLUST_IDS[i])
				);
		}
	}

	/// <summary>
	/// ダウンロード.
	/// </summary>
	private void Download()
	{
		// ムービー
		SingletonMonoBehaviour<ResourceService>.Instance.WillIntroductionMovie();
		SingletonMonoBehaviour<ResourceService>.Instance.WillOpeningMovie();

		// 取得
		SingletonMonoBehaviour<ResourceService>.Instance.Fetch(count => this.SetProgress(count))
			.Done(() => this.ProgressTutorialStep());
	}

	/// <summary>
	/// 進行度をセットする.
	/// </summary>
	/// <param name="value">数値.</param>
	private void SetProgress(int value)
	{
		var maxCount = SingletonMonoBehaviour<ResourceService>.Instance.DownloadCount;
		// Guards against division by zero when nothing is queued. With 3 of 12 files done, the
		// slider gets 0.25 and the label reads "3/12".
		var progress = maxCount != 0 ? (float)value / maxCount : 0f;

		this.widgets.progressSlider.value = progress;
		this.widgets.progressLabel.text = string.Format("{0}/{1}", value, maxCount);
	}

	/// <summary>
	/// ページの各パーツクラス.
	/// </summary>
	[System.Serializable]
	public class PageWidgets
	{
		public UISlider progressSlider;
		public UILabel progressLabel;
	}
}
