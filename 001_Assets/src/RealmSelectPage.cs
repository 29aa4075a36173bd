/*
 * Lets the player pick a realm from a flick carousel and send the change to the server. Prepare
 * loads the asset bundle, caches UI references, registers the sliding panel and wires the
 * carousel. After the slide-in it centers the carousel on the player's current realm. The
 * carousel's onCenter callback stores the centered child's numeric name in carouselIndex, which
 * UpdateRealmDisplay, OnArrowClick and OnExecuteButtonClick all read. PrepareCache must therefore
 * run before the other setup steps. After a successful change the page tears itself down and
 * re-prepares the page popped from the page stack.
 */
using UniLinq;
using UnityEngine;

public class RealmSelectPage : Page
{
	private UIScrollView carouselScrollView;

	private UIGrid carouselGrid;

	private UICenterOnChild carouselCenterOnChild;

	private GameObject carouselIndicatorObject;

	private UIButton rightArrowButton;

	private UIButton leftArrowButton;
	private int carouselIndex;

	private UILabel informationLabel;

	private UILabel executeButtonLabel;

	private UIButton executeButton;

	public RealmSelectPage() : base()
    {
    }

    public override void Prepare()
    {
		// Paired with RestituteEnergy at the end of the slide-in callback, so it is released only
		// after the bundle has loaded and the slide-in has finished.
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

		UseBGM(PageBgm.GuildBgm);
        UseBackground("MyPage/RealmBG");
        UseSubHeader("レルム変更");

		PrepareAssetBundle()
		.Done(() => {
			PrepareCache();
			PreparePart();
			// Uses carouselGrid, carouselCenterOnChild and the label fields filled by
			// PrepareCache, so this order has to stay.
			PrepareCarousel();
			Prepared();
			Enable();

			SlideInAll()
			.Done(() => {
				// Grid children are named by realm id, so realm 3 is looked up as child "3".
				Transform centerTransform = carouselGrid.transform.Find(SingletonMonoBehaviour<UserService>.Instance.Player.RealmId.ToString());
				carouselCenterOnChild.CenterOn(centerTransform);

                // ページが表示されたらレルム変更ボタン活性化
                MyPageManager manager = Page.manager;
                manager.EnableOtherButtons("4_realm");

                leftArrowButton.enabled = true;

				SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
			});
		});
    }

    public override void Teardown()
    {
        SlideOutAll()
		.Done(() => {
			Disable();
        });
    }
	// 要素取得

	private void PrepareCache()
	{
		Transform realmSelectTransform = this.transform.Find("RealmSelect");

		carouselScrollView = realmSelectTransform.Find("Scroll View").GetComponent<UIScrollView>();
		carouselGrid = realmSelectTransform.Find("Scroll View/Grid").GetComponent<UIGrid>();
		carouselCenterOnChild = realmSelectTransform.Find("Scroll View/Grid").GetComponent<UICenterOnChild>();
		carouselIndicatorObject = realmSelectTransform.Find("Indicators").gameObject;

        Transform nodeArrowTransform = realmSelectTransform.Find("listArrow");
        rightArrowButton = nodeArrowTransform.Find("arrowR").GetComponent<UIButton>();
        leftArrowButton = nodeArrowTransform.Find("arrowL").GetComponent<UIButton>();
        informationLabel = realmSelectTransform.Find("Information").GetComponent<UILabel>();
        executeButtonLabel = realmSelectTransform.Find("Button/Label").GetComponent<UILabel>();
        executeButton = realmSelectTransform.Find("Button").GetComponent<UIButton>();
	}

    private void PreparePart()
	{        
        var realmSelect = this.transform.Find("RealmSelect").gameObject;
        // Registers the RealmSelect panel as a slide part, with an off-screen position 1000 local
        // units to the right and an on-screen position at the page origin, both converted to world
        // space.
        AddPart(realmSelect, this.transform.TransformPoint(new Vector3(1000, 0, 0)), this.transform.TransformPoint(Vector3.zero));
    }

	private void PrepareCarousel()
	{
		FlickCarouselComponent flickCarousel = carouselGrid.GetComponent<FlickCarouselComponent>();
		var uiCenterOnChild = carouselCenterOnChild;
		flickCarousel.Prepare(uiCenterOnChild, SingletonMonoBehaviour<UserService>.Instance.Player.RealmId);

		flickCarousel.onFlick = direction => {
			SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SwipeNormal);
		};

		// Child names must parse as integers, because int.Parse throws on any other name.
		uiCenterOnChild.onCenter = (centeredObject) => {

			if (centeredObject == null) {
				return;
			}

			// carouselIndex and the info panel are set inside this loop, so with no indicator
			// sprites they keep their previous values. The sprite whose name matches the centered
			// id gets "carousel01" and every other sprite gets "carousel00".
			foreach (var indicatorSprite in carouselIndicatorObject.transform.GetComponentsInChildren<UISprite>())
			{
				carouselIndex = int.Parse(centeredObject.name);
				UpdateRealmDisplay();
				var centerIndex = int.Parse(centeredObject.name);
				var isCenter = indicatorSprite.name == centerIndex.ToString();
				indicatorSprite.spriteName = isCenter ? "carousel01" : "carousel00";

                // 矢印ボタンをデフォルトを一旦非表示にして
                // 一番左の場合は左方向矢印ボタンを非表示
                // 一番右の場合は右方向矢印ボタンを非表示
                leftArrowButton.gameObject.SetActive(false);
                rightArrowButton.gameObject.SetActive(false);
                // Realm ids here run from 1 to 6. At 1 only the right arrow shows, at 6 only the
                // left arrow, and between them both show.
                if(centerIndex < 6)
                {
                    rightArrowButton.gameObject.SetActive(true);
                }
                if(centerIndex > 1)
                {
                    leftArrowButton.gameObject.SetActive(true);
                }
			}
		};

		// Sets the display for the player's own realm before any onCenter callback has fired.
		carouselIndex = SingletonMonoBehaviour<UserService>.Instance.Player.RealmId;
		UpdateRealmDisplay();
	}

	/** 所属レルド情報パネルをレルド選択カルーセルに表示されているレルドで表示更新 */
	private void UpdateRealmDisplay()
	{
		var choiceRealmId = carouselIndex;
		var realmName = Guild.RealmDisplayStringMap[choiceRealmId];
		var isJoined = choiceRealmId == SingletonMonoBehaviour<UserService>.Instance.Player.RealmId;

		informationLabel.text = isJoined ? "現在、所属しています" : string.Format("{0}に所属を移しますか？", realmName);
		executeButtonLabel.text = string.Format("{0}に変更する", realmName);
		// The button is disabled when the carousel shows the realm the player already belongs to.
		executeButton.isEnabled = !isJoined;
	}



	/** 所属レルド選択カルーセルの矢印ボタンのハンドリング */
	public void OnArrowClick(GameObject gameObject)
	{
		UICenterOnChild uiCenterOnChild = carouselCenterOnChild;

		// Moves one id from carouselIndex, clamped to 1–6. For example, arrowR at 6 stays at 6 and
		// recenters the same child. Any other object name leaves the id unchanged.
		var currCenterRealmId = carouselIndex;
		if(gameObject.name == "arrowL" && currCenterRealmId > 1)
		{
			currCenterRealmId--;
		}
		if(gameObject.name == "arrowR" && currCenterRealmId < 6)
		{
			currCenterRealmId++;
		}

		Transform centerTransform = carouselGrid.transform.Find(currCenterRealmId.ToString());
		uiCenterOnChild.CenterOn(centerTransform);
	}
	/** 所属レルド決定ボタンのハンドリング */
	public void OnExecuteButtonClick()
	{
		// The id is captured before the confirm popup, so the realm sent is the one that was
		// centered at click time.
		var realmId = carouselIndex;
		var realmName = Guild.RealmDisplayStringMap[realmId];
		var confirmMessage = string.Format("{0}に変更します。よろしいですか？", realmName);
		Popup.Instance.Confirm(confirmMessage).Done (() => {
			var request = new API.ChoiceRealmRequest();
			var requester = new API.Requester();

			request.RealmId = realmId;

			requester.Add(request)
				.Done(res => {
					var choiceRealmResponse = (API.ChoiceRealmResponse)res;
					// Only a true Result updates user state and leaves the page. A false result
					// changes nothing on screen.
					if(choiceRealmResponse.Result)
					{
						SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(choiceRealmResponse.Updates);
						this.Teardown();
						var previousPage = Page.stack.Pop();
						previousPage.Prepare();
					}
				})
				.Fail(res => {
					// Failures are only logged, and the page stays as it is.
					var errorResponse = (API.ErrorResponse)res;
					Debug.Log(errorResponse.Message);
				});
			requester.Start();
		});
	}
}
