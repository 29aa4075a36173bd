/*
 * Runs the ticket-call screen: a horizontal carousel of ticket gachas, with page indicators, arrow
 * buttons and an execute button. PrepareAsync fetches the enabled ticket gachas and queues their
 * banners. Once assets are ready, PrepareView builds one card per gacha, named 1, 2 and so on in
 * list order, and centers the chosen gacha. Centering a card updates the shared CarouselIndex, the
 * indicators, the arrows and the execute button; the index saved on slide-out is centered again on
 * the next slide-in. Executing asks for confirmation, sends the gacha request, merges the results
 * into the user data and switches the main controller to the gacha sequence.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UniRx;

/// <summary>
/// ガチャチケットコール画面
/// </summary>
public class CallTicketPage : ObservablePage
{
    [SerializeField]
    private GameObject indicatorItemPrefab;

    UIGrid grid;
    UIScrollView scrollView;
    UICenterOnChild centerOnChild;
    GameObject indicatorObject;
    UIButton rightArrowButton;
    UIButton leftArrowButton;
    UIButton executeButton;
    /// <summary>
    /// Card keys run from 1 to the number of grid children, and any assignment is clamped into that
    /// range. Before the grid is cached, the upper bound is 1.
    /// </summary>
    int CarouselIndex
    {
        get { return _carouselIndex; }
        set
        {

            var maxCarouselIndex = 1;
            if (grid != null)
            {
                maxCarouselIndex = grid.GetChildList().Count();
            }
            _carouselIndex = Mathf.Clamp(value, 1, maxCarouselIndex);
        }
    }
    int _carouselIndex;
    /// <summary>
    /// Index to center on when the page slides in. It is saved on slide-out so that a return shows
    /// the same card.
    /// </summary>
    int carouselPageEnterIndex;

    public int GachaId { get; set; }
    /// <summary>
    /// -1 means the page was not opened from the call category page; this value decides the origin
    /// recorded in InformationTo.
    /// </summary>
    public int callCategoryPageGachaInterfaceId;

    GameObject CarouselItemPrefab
    {
        get
        {
            if (_carouselItemPrefab == null)
            {
                _carouselItemPrefab = Resources.Load("Scout/Prefabs/GachaTicketCarouselItem") as GameObject;
            }
            return _carouselItemPrefab;
        }
    }
    GameObject _carouselItemPrefab;

    public static CallTicketPage ShowCallTicketPage()
    {
        var anchor = new Page.Anchor(0, 0, 0, 0);
        var t = Page.PreparePrefab("Scout/Prefabs", "GachaTicketPanel", Page.manager.L2Object, anchor);
        var page = t.GetComponent<CallTicketPage>();
        return page;
    }

    List<Gacha> ticketGachas;
    bool prepared;
    /// <summary>
    /// A gachaId of -1 lets PrepareAsync pick a default card. Any other id is centered if it is
    /// among the enabled ticket gachas.
    /// </summary>
    public void Prepare(int gachaId, int callCategoryPageGachaInterfaceId = -1)
    {
        GachaId = gachaId;
        this.callCategoryPageGachaInterfaceId = callCategoryPageGachaInterfaceId;
        Prepare();
    }

    protected override void PrepareOnce()
    {
        //サブヘッダー
        UseSubHeader("チケットコール");
        UseBGM(PageBgm.MyPage);
        UseBackground("MyPage/ScoutPageBG");

        // References are cached first because the part, the subscriptions and the CarouselIndex
        // setter all read them.
        PrepareCache();

        PreparePart();
        carouselPageEnterIndex = CarouselIndex;

        // PrepareView waits for asset preparation so that the queued banner sprites can be loaded
        // when the cards are built.
        OnPrepareAssetBundleAsObservable().Subscribe(_ =>
        {
            PrepareView();
        });

        executeButton.OnClickAsObservable().Subscribe(_ => OnExecuteButton());

        OnSlideInAllAsObservable().Subscribe(_ =>
        {
            var targetIndex = carouselPageEnterIndex;
            // Cards are named by their key, so the saved index finds its card by name.
            var centeredTransform = grid.transform.Find(targetIndex.ToString());
            centerOnChild.CenterOn(centeredTransform);
            Page.manager.EnableAllButtons();
        });

        OnSlideOutAllAsObservable().Subscribe(_ =>
        {
            carouselPageEnterIndex = CarouselIndex;
        });
    }

    /// <summary>
    /// True only when the player holds a ticket for this gacha and its count covers the cost, the
    /// same rule as CallTicketCarouselItem.Executable.
    /// </summary>
    static bool CheckTicketGachaEnable(Gacha gacha)
    {
        var gachaTicket = SingletonMonoBehaviour<UserService>.Instance.ItemMap.Values.FirstOrDefault(item =>
        {
            return
                item.ItemType == ItemType.GachaTicket &&
                ((GachaTicket)item).GachaId == gacha.Id;
        }
        );
        if (gachaTicket == null)
        {
            return false;
        }
        return gachaTicket.Count >= gacha.Cost;
    }

    protected override void PrepareAsync(System.Action<bool> complation)
    {
        API.Requester.StartWith(new API.GachaTicketInfoRequest())
        .Done((res) =>
        {
            var response = res as API.GachaTicketInfoResponse;
            // Only gachas whose IsEnable is true become cards. Their banners are queued here and
            // loaded during PrepareView.
            ticketGachas = response.Gachas.ConvertAll(g => new Gacha(SingletonMonoBehaviour<UserService>.Instance.Player, g)).FindAll(g => g.IsEnable);
            foreach (var gacha in ticketGachas)
            {
                SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(gacha.Interface.BannerPath);
            }
            if (GachaId == -1)
            {
                SelectEnableTicketGachaId();
            }
            // The completion flag reports whether the request succeeded.
            complation(true);
        })
        .Fail(() =>
        {
            complation(false);
        });
    }

    /// <summary>
    /// Picks the last gacha in the list that is executable, or the last gacha if none is. With ids
    /// 10, 20 and 30, where only 10 and 20 are executable, the result is 20; with none executable
    /// it is 30. An empty list leaves -1.
    /// </summary>
    private void SelectEnableTicketGachaId()
    {
        GachaId = -1;
        if(ticketGachas.Count == 0)
        {
            return;
        }
        var lastGachaId = ticketGachas.Last().Id;
        ticketGachas.ForEach(gacha =>
        {
            if (CheckTicketGachaEnable(gacha))
            {
                GachaId = gacha.Id;
            }
            lastGachaId = gacha.Id;
        });
        if (GachaId == -1)
        {
            GachaId = lastGachaId;
        }
    }

    private void PrepareView()
    {
        // PrepareView may be triggered again by asset preparation, and the flag keeps cards from
        // being added twice.
        if (prepared)
        {
            return;
        }
        Transform centeredTransform = null;
        ticketGachas.ForEachWithIndex((gacha, i) =>
        {
        //keyは1からスタート
        var key = i + 1;
            var child = NGUITools.AddChild(grid.gameObject, CarouselItemPrefab);
            child.name = key.ToString();
            var itemScript = child.GetComponent<CallTicketCarouselItem>();
            itemScript.Prepare(gacha);
            // The first card is the default, and a later card whose gacha matches GachaId
            // overrides it. With GachaId 20 as the second gacha, the index becomes 2.
            if (i == 0 || GachaId == gacha.Id)
            {
                CarouselIndex = key;
                centeredTransform = child.transform;
            }
        });
        // The enter index is stored again here because the assignment in PrepareOnce ran before
        // any card existed.
        carouselPageEnterIndex = CarouselIndex;

        grid.Reposition();
        scrollView.ResetPosition();
        // Indicators are built after the cards because their count and names follow the grid's
        // children.
        PrepareIndicator();
        PrepareCarousel();
        prepared = true;
    }

    private void PrepareCache()
    {
        var t = transform;
        var tGachaTicket = t.Find("GachaTicket");
        var tScrollView = tGachaTicket.Find("Scroll View");
        scrollView = tScrollView.GetComponent<UIScrollView>();
        var tGrid = tScrollView.Find("Grid");
        grid = tGrid.GetComponent<UIGrid>();
        centerOnChild = tGrid.GetComponent<UICenterOnChild>();
        indicatorObject = tGachaTicket.Find("Indicators").gameObject;

        var tListArrow = tGachaTicket.Find("listArrow");
        rightArrowButton = tListArrow.FindComponent<UIButton>("arrowR");
        leftArrowButton = tListArrow.FindComponent<UIButton>("arrowL");
        executeButton = tGachaTicket.FindComponent<UIButton>("Button");
    }

    private void PreparePart()
    {
        var targetHolderObject = transform.FindGameObject("GachaTicket");
        // Slides the GachaTicket holder horizontally, using offsets of 1000 and 0.
        var targetPart = Part.MoveHorizontal(targetHolderObject, 1000f, 0f);
        AddPart(targetPart, false);
    }

    /// <summary>
    /// スワイプ時の処理
    /// </summary>
    private void PrepareCarousel()
    {
        var flickCarouselComponent = grid.GetComponent<FlickCarouselComponent>();
        // The flick component starts from the current index, and the handler set here only plays
        // the swipe sound.
        flickCarouselComponent.Prepare(centerOnChild, CarouselIndex);
        flickCarouselComponent.onFlick = (direction) => {
            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SwipeNormal);
        };
        centerOnChild.onCenter = new UICenterOnChild.OnCenterCallback((centeredObject) =>
        {

            // With nothing centered, execution is disabled.
            if (centeredObject == null)
            {
                executeButton.isEnabled = false;
                return;
            }

            var carouselItem = centeredObject.GetComponent<CallTicketCarouselItem>();
            executeButton.isEnabled = carouselItem.Executable;

            var label = executeButton.tweenLabelTarget.GetComponent<UILabel>();
            // The label shows the centered gacha's ticket cost, followed by the ticket suffix.
            label.text = string.Format("チケット{0}{1}でコールする", carouselItem.Gacha.Cost, Item.TypeSuffixMap[ItemType.GachaTicket]);

            var indicatorSprites = indicatorObject.transform.GetComponentsInChildren<UISprite>();
            foreach (var indicatorSprite in indicatorSprites)
            {
                // Indicators share the card names, so the matching one is highlighted and its
                // number becomes CarouselIndex.
                var isMatch = indicatorSprite.name == centeredObject.name;
                var centeredIndex = int.Parse(centeredObject.name);
                if (isMatch)
                {
                    CarouselIndex = centeredIndex;
                    indicatorSprite.spriteName = "carousel01";
                }
                else
                {
                    indicatorSprite.spriteName = "carousel00";
                }

                //矢印。
                leftArrowButton.gameObject.SetActive(false);
                rightArrowButton.gameObject.SetActive(false);
                // The right arrow shows unless the last card is centered, and the left arrow
                // unless the first is. With 3 cards and card 2 centered, both show.
                if (centeredIndex < grid.GetChildList().Count)
                {
                    rightArrowButton.gameObject.SetActive(true);
                }
                if (centeredIndex > 1)
                {
                    leftArrowButton.gameObject.SetActive(true);
                }
            }
        });
        leftArrowButton.OnClickAsObservable().Subscribe((_) =>
        {
            OnArrowClick(-1);
        });
        rightArrowButton.OnClickAsObservable().Subscribe((_) =>
        {
            OnArrowClick(1);
        });
    }

    /// <summary>
    /// インジケータ
    /// </summary>
    private void PrepareIndicator()
    {
        // Creates one indicator per card, named 1 to N to match the card names that onCenter
        // compares against.
        for (int i = 0; i < grid.GetChildList().Count; i++)
        {
            var n = i + 1;
            var carouselIndexName = n.ToString();
            var itemObject = NGUITools.AddChild(indicatorObject, indicatorItemPrefab);
            itemObject.name = carouselIndexName;
        }
        indicatorObject.transform.GetComponent<UIGrid>().Reposition();
    }

    public void OnArrowClick(int moveIndex)
    {
        // The clamp in CarouselIndex keeps the target within the cards, so pressing right on the
        // last card centers the same card again.
        CarouselIndex += moveIndex;
        var centeredTransform = grid.transform.Find(CarouselIndex.ToString());
        centerOnChild.CenterOn(centeredTransform);
    }

    void OnExecuteButton()
    {
        // Reads the currently centered card. Execution stops without a message unless that card's
        // tickets cover the cost.
        var item = centerOnChild.centeredObject.GetComponent<CallTicketCarouselItem>();
        if (item == null || !item.Executable)
        {
            return;
        }
        // Checks that the held item is a usable ticket and that its gacha is still in the loaded
        // list before asking for confirmation.
        var gachaTicketItem = item.Item as GachaTicket;

        if (gachaTicketItem == null)
        {
            Popup.Instance.Message("不正なコールチケットです。");
            return;
        }
        if (!gachaTicketItem.IsEnable)
        {
            Popup.Instance.Message(string.Format("{0}は現在ご利用いただけません。", gachaTicketItem.Name));
            return;
        }
        var ticketGacha = ticketGachas.Find(g => g.Id == gachaTicketItem.GachaId);
        if (ticketGacha == null)
        {
            Popup.Instance.Message("不正なコールチケットです。");
            return;
        }

        var message = string.Format("{0}を{1}{2}使用して{3}を行いますか？",
                                    gachaTicketItem.Name,
                                    gachaTicketItem.Cost,
                                    gachaTicketItem.Suffix,
                                    gachaTicketItem.GachaName);
        Popup.Instance.Confirm(message).Done(() =>
        {
            var request = new API.ExecuteGachaRequest();
            request.Id = ticketGacha.Id;
            // The request carries the held ticket count, and the same count is passed on in
            // GachaParameter.
            request.Count = gachaTicketItem.Count;
            request.IsFreeGacha = ticketGacha.IsFree;
            request.IsFreeReleasedExecute = false;
            var requester = new API.Requester();
            // The requester does not show errors itself; the Fail handler shows the error message
            // instead.
            requester.IsUsingPopupWhenError = false;
            requester.Add(request)
            .Done((res) =>
            {
            //新ユニットをユーザーライブラリに追加。及びユーザーライブラリを更新。
            var response = res as API.ExecuteGachaResponse;
                // The response's new and updated units, its items and its other updates are merged
                // into the user data before the gacha sequence starts.
                SingletonMonoBehaviour<UserService>.Instance.AddUnitsFromResponses(response.NewUnits);
                SingletonMonoBehaviour<UserService>.Instance.UpdateItemsFromResponses(response.NewItems);
                SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Updates);
                SingletonMonoBehaviour<UserService>.Instance.UpdateUnitsFromResponses(response.UpdatedUnits);

                var gachaParameter = new GachaParameter();
                gachaParameter.Gacha = ticketGacha;
                gachaParameter.Count = gachaTicketItem.Count;
                gachaParameter.IsGachaFree = ticketGacha.IsFree;
                gachaParameter.GachaResponse = response;
                gachaParameter.IsTicket = true;
                gachaParameter.PlayGradeUpAnimation = response.PlayGradeUpAnimation;
                gachaParameter.TabNoFrom = -1;

                //from
                var callCategoryPage = new InformationTo();
                gachaParameter.InformationFrom = callCategoryPage;
                // The origin records either the call category page together with its interface id,
                // or the item page with -1.
                if (callCategoryPageGachaInterfaceId != -1)
                {
                    callCategoryPage.From = InformationTo.PageFrom.CallCategoryPage;
                    callCategoryPage.ActiveGachaUiId = this.callCategoryPageGachaInterfaceId;
                }
                else
                {
                    callCategoryPage.From = InformationTo.PageFrom.ItemPage;
                    callCategoryPage.ActiveGachaUiId = -1;
                }

                // The back key is locked and this page is pushed onto the stack before the
                // controller switches to the gacha sequence.
                SingletonMonoBehaviour<BackKeyService>.Instance.Lock(BackKeyLayer.Default);
                Page.stack.Push(Page.current);

                InvisibleOverlay.Instance.Show(4);
                // The current controller is cast to MyPageController; any other controller type
                // throws here.
                var myPage = (MyPageController) SingletonMonoBehaviour<GameKit.LocateService>.Instance.GetCurrentController();
                myPage.SwitchGacha(gachaParameter);
            })
            .Fail((res) =>
            {
                var responseError = res as API.ErrorResponse;
                Popup.Instance.Message(responseError.Message);
            });
            requester.Start();
        });
    }

    /// <summary>
    /// Records which page a gacha run started from and, for the call category page, which gacha
    /// interface was active.
    /// </summary>
    public class InformationTo
    {
        public PageFrom From { get; set; }

        public int ActiveGachaUiId { get; set; }

        public enum PageFrom
        {
            CallCategoryPage = 0,
            ItemPage = 1,
        }
    }
}
