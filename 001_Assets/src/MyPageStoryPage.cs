/*
 * Plays one story chosen by id as a full-screen page, then restores the my-page background and
 * advances the tutorial. Prepare(int) must set storyId before the base Prepare runs, because
 * PlayStory reads it once asset bundles are ready.
 */
using System;

using UniRx;

public class MyPageStoryPage : ObservablePage {

	public int storyId;

	public MyPageStoryPage() {
	}

	public void Prepare(int storyId) {

		this.storyId = storyId;

		Prepare();
	}

	protected override void PrepareOnce() {

		UseAssetBundleLoadingView(LoadingManager.Param.Scene);
		HideHeader();
		HideFooter();
		HideSubHeader();
		HideSubFooter();

		OnPrepareAssetBundleAsObservable().Subscribe(_ => {
			PlayStory();
		});
	}

	private void PlayStory() {

		SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Scene);

		var request = new API.ReadStoryRequest();
		request.StoryId = storyId;

		API.Requester.StartWithAsObservable<API.ReadStoryResponse>(request, LoadingManager.Param.Scene)
			.Subscribe(response => {
				
				SingletonMonoBehaviour<StoryService>.Instance.Prepare(response.Story);

				SingletonMonoBehaviour<ResourceService>.Instance.Fetch()
					.Always(SingletonMonoBehaviour<LoadingManager>.Instance.Hide)
          .Done(() => {
            SingletonMonoBehaviour<StoryService>.Instance.Play()
					  	.Done(() => {
	    				  this.OnComplete();
					  });
				});
			}, e => {
				this.OnComplete();
			});
	}

	private void OnComplete() {
		SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Scene);

    Page.manager.HomeBackgroundTransform.gameObject.SetActive(true);
    UseBackground(MyPage.MYPAGE_BG_NAME, false, false);

    ProgressTutorialStep();
	}
}
