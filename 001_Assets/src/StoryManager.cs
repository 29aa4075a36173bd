using System.Linq;
using Promises;
using UnityEngine;

// ストーリーを1本再生する。Storyプレハブに付き、タップで段落を進める。
public class StoryManager : MonoBehaviour {

	API.StoryResponse storyResponse;
	StoryAsset storyAsset;
	StoryReaderManager reader;
	Story.Window window;
	Story.Wipe wipe;
	Deferred storyDeferred;
	Story.StoryParagraph currentParagraph;
	string currentScene;
	string currentBgm;

	// ワイプで場面が切り替わったか
	public bool IsSceneChanged { get; set; }

	// タップで次の段落へ進めるか
	public bool CanProceed { get; set; }

	public bool IsPlaying { get { return storyDeferred != null; } }

	public void Prepare(API.StoryResponse storyResponse) {
		this.storyResponse = storyResponse;
		this.storyAsset = new StoryAsset(storyResponse);
		this.reader = NGUITools.AddMissingComponent<StoryReaderManager>(gameObject);
		this.window = NGUITools.AddMissingComponent<Story.Window>(gameObject);
		this.wipe = NGUITools.AddMissingComponent<Story.Wipe>(transform.Find("Wipe").gameObject);
		IsSceneChanged = false;
		CanProceed = false;
		currentScene = null;
		currentBgm = null;
		storyAsset.WillFetchStoryAssets();
	}

	// アセットを読み込んでから最初の段落を出す。最後の段落の後にタップすると終わる。
	public Promise StoryStart() {
		storyDeferred = new Deferred();

		ResourceService.Instance.Fetch().Done(() => {
			var paragraphs = storyResponse.Paragraphs
				.Select(paragraph => Story.StoryParagraph.Create(paragraph, storyAsset))
				.ToList();
			if (paragraphs.Count == 0) {
				Finish();
				return;
			}
			reader.Prepare(paragraphs);
			currentParagraph = paragraphs[0];
			currentParagraph.IsFirst = true;
			currentParagraph.IsLast = !reader.HasNext;

			gameObject.SetActive(true);
			ShowParagraph();
			CanProceed = true;
		});

		return storyDeferred;
	}

	// 今の段落を表示する
	public void ShowParagraph() {
		var paragraph = currentParagraph;
		if (paragraph == null) {
			return;
		}
		currentScene = paragraph.scene;

		PrepareBackground(paragraph);
		PrepareSound(paragraph);
		transform.Find("Character").GetComponent<Story.Character>().Prepare(paragraph.charaStatuses, storyAsset);
		window.Prepare(paragraph.window);
		PrepareEffect(paragraph);
	}

	// 画面のタップ
	public void OnClick() {
		if (!IsPlaying || !CanProceed) {
			return;
		}

		// 文字送り中なら全文を出すだけ
		if (window.CurrentTypeWriter != null && !window.IsTypeWriterFinished) {
			window.CurrentTypeWriter.Finish();
			return;
		}

		var next = reader.NextParagraph();
		if (next == null) {
			Finish();
			return;
		}

		currentParagraph = next;
		bool isSceneChanged = !string.IsNullOrEmpty(next.scene) && next.scene != currentScene;
		if (isSceneChanged) {
			// ワイプの途中で段落が切り替わる
			wipe.Prepare(this);
		} else {
			ShowParagraph();
		}
	}

	// 戻るボタン: 前の段落をもう一度出す
	public void OnBackTap() {
		if (!IsPlaying || !CanProceed) {
			return;
		}
		var previous = reader.PreviousParagraph();
		if (previous == null) {
			return;
		}
		currentParagraph = previous;
		ShowParagraph();
	}

	// スキップボタン: 残りの段落を読まずに終える
	public void OnSkipTap() {
		if (IsPlaying) {
			Finish();
		}
	}

	void PrepareBackground(Story.StoryParagraph paragraph) {
		if (string.IsNullOrEmpty(paragraph.background)) {
			return;
		}
		var backgroundSprite = transform.Find("Background").GetComponent<UI2DSprite>();
		backgroundSprite.sprite2D = storyAsset.Background(paragraph.background);
	}

	void PrepareSound(Story.StoryParagraph paragraph) {
		var audio = SingletonMonoBehaviour<AudioService>.Instance;
		if (!string.IsNullOrEmpty(paragraph.bgm) && paragraph.bgm != currentBgm) {
			currentBgm = paragraph.bgm;
			audio.SetBGM(storyAsset.Bgm(paragraph.bgm));
			audio.PlayBGM();
		}
		if (!string.IsNullOrEmpty(paragraph.soundEffect)) {
			audio.PlaySE(storyAsset.SoundEffectPath(paragraph.soundEffect));
		}
	}

	void PrepareEffect(Story.StoryParagraph paragraph) {
		if (paragraph.effect == "Slash") {
			CanProceed = false;
			transform.Find("Effect/Slash").GetComponent<Story.SlashEffect>().Play().Done(() => {
				CanProceed = true;
			});
		}
	}

	void Finish() {
		CanProceed = false;
		var deferred = storyDeferred;
		storyDeferred = null;
		if (deferred != null) {
			deferred.Resolve();
		}
	}
}
