/*
 * Creates a new guild in a realm chosen from a swipeable carousel. PrepareCache looks up the
 * carousel parts, and PrepareCarousel hooks its flick and centering events, starting on the
 * player's own realm. Centering updates carouselIndex, the indicator sprites and the arrows. On
 * OK, the realm and the entered name go through a confirmation, a create request and a result
 * message. The player's guild data is then replaced and the guild category page is opened.
 */
using UnityEngine;
using UniLinq;
using UniRx;
using Promises;

public class GuildCreatePopup : GuildSettingPopupBase
{
    /// <summary>
    /// Color of the guild name in the confirmation text. Its bytes are written as hex, giving the
    /// NGUI color tag "[EB5555]", which "[-]" closes.
    /// </summary>
    private static readonly Color32 GUILD_NAME_COLOR = new Color32(235, 85, 85, 255);

    private UIScrollView carouselScrollView;
    private UIGrid carouselGrid;
    private UICenterOnChild carouselCenterOnChild;
    private GameObject carouselIndicatorObject;
    private UIButton rightArrowButton;
    private UIButton leftArrowButton;
    
    /// <summary>
    /// Realm number of the centered carousel item; only the onCenter handler assigns it.
    /// </summary>
    private int carouselIndex = 0;

    protected override void PrepareOnce()
    {
        Transform popUpTransform = transform.Find("PopUp");
        UIButton okButton = popUpTransform.Find("OK").GetComponent<UIButton>();
        UIButton cancelButton = popUpTransform.Find("Cancel").GetComponent<UIButton>();
        okButton.gameObject.GetComponent<UIPlayTween>().enabled = false;
        cancelButton.gameObject.GetComponent<UIPlayTween>().enabled = false;

        UIInput guildNameInput = popUpTransform.Find("GuildName/Text").GetComponent<UIInput>();

        // PrepareCache must run first, because PrepareCarousel uses the fields it fills.
        PrepareCache();
        PrepareCarousel();
        
        OnPrepareAsObservable().Subscribe(_ =>
        {
            bool controlOk = true;

            // Runs on each prepare, so the name field is cleared every time the popup is shown.
            guildNameInput.defaultText = "ギルド名を入力してください";
            guildNameInput.value = string.Empty;
            okButton.SetEnabled(controlOk);
        });

        System.Action submit = () =>
        {
            int realmId     = carouselIndex;
            // The carousel index is used directly as the realm id and as the key for its display
            // text.
            var realmString = Guild.RealmDisplayStringMap[realmId];
            string guildName = guildNameInput.value;

            if (string.IsNullOrEmpty(guildName))
            {
                Popup.Instance.Warn("ギルド名を入力してください");
                return;
            }
            Popup.Instance.Confirm(string.Format("{0}のギルド{1}を作成しますか?",
                                                 realmString,
                                                 "[" + GUILD_NAME_COLOR.r.ToString("X2") + GUILD_NAME_COLOR.g.ToString("X2") + GUILD_NAME_COLOR.b.ToString("X2") + "]" + guildName + "[-]"))
                 .Done(() =>
                {
                    API.Requester requester = new API.Requester();
                    API.GuildCreateRequest request = new API.GuildCreateRequest();
                    request.RealmId = realmId;
                    request.Name = guildName;
                    requester.Add(request).Done(res =>
                    {
                        Popup.Instance.Message("ギルドを作成しました")
                             .Done(() =>
                             {
                                 SingletonMonoBehaviour<UserService>.Instance.Guild = new Guild((res as API.GuildCreateResponse).Guild);
                                 SingletonMonoBehaviour<UserService>.Instance.Player.GuildJoinableAt = (res as API.GuildCreateResponse).GuildJoinableAt;
                                 Page.manager.PrepareGuildCategoryPage();
                             });
                    }
                    );
                    // Start sends the request; the Done handler added above runs on a successful
                    // response.
                    requester.Start();
                });
            // Runs right after the confirmation is requested, without waiting for the answer; the
            // creation continues in the confirmation's callback.
            Close();
        };

        // 作成ボタン押下
        okButton.OnClickAsObservable().Subscribe(_ =>
        {
            submit();
        });

        // キャンセルボタン押下
        cancelButton.OnClickAsObservable().Subscribe(_ =>
        {
            Close();
        });
    }

    void PrepareCache()
    {
        Transform carouselRealTransform = transform.Find("PopUp/Realm");

        carouselScrollView = carouselRealTransform.Find("Scroll View").GetComponent<UIScrollView>();
        carouselGrid = carouselRealTransform.Find("Scroll View/Grid").GetComponent<UIGrid>();
        carouselCenterOnChild = carouselRealTransform.Find("Scroll View/Grid").GetComponent<UICenterOnChild>();

        carouselIndicatorObject = carouselRealTransform.Find("Indicators").gameObject;
        Transform arrowTransform = carouselRealTransform.Find("Arrow");
        rightArrowButton = arrowTransform.Find("ArrowR").GetComponent<UIButton>();
        leftArrowButton = arrowTransform.Find("ArrowL").GetComponent<UIButton>();
    }

    void PrepareCarousel()
    {
        var flickCarouselComponent = carouselGrid.GetComponent<FlickCarouselComponent>();
        // The flick component gets the centering helper and the player's realm id as its starting
        // item; each flick plays a swipe sound.
        flickCarouselComponent.Prepare(carouselCenterOnChild, SingletonMonoBehaviour<UserService>.Instance.Player.RealmId);
        flickCarouselComponent.onFlick = (direction) =>
        {
            SoundEffect.PlaySE(
                SingletonMonoBehaviour<AudioService>.Instance
              , SoundEffect.Key.SwipeNormal
            );
        };

        carouselCenterOnChild.onCenter = (GameObject centeredObject) =>  {
            // Grid children and indicator sprites are named by realm number. The centered child's
            // name is parsed to set carouselIndex and to choose the one indicator drawn as
            // "carousel01".
            if (centeredObject == null)
            {
                return;
            }
            foreach (UISprite indicatorSprite in carouselIndicatorObject.transform.GetComponentsInChildren<UISprite>())
            {
                carouselIndex = int.Parse(centeredObject.name);
                int thisIndex = int.Parse(centeredObject.name);
                bool isCenterObject = indicatorSprite.name == thisIndex.ToString();
                indicatorSprite.spriteName = isCenterObject ? "carousel01" : "carousel00";

                // Both arrows are hidden, then shown again by range 1 to 6: index 1 shows only the
                // right arrow, 6 only the left, and 3 both.
                leftArrowButton.gameObject.SetActive(false);
                rightArrowButton.gameObject.SetActive(false);
                if (thisIndex < 6)
                {
                    rightArrowButton.gameObject.SetActive(true);
                }
                if (thisIndex > 1)
                {
                    leftArrowButton.gameObject.SetActive(true);
                }
            }
        };

        Transform realmIdTransform = carouselGrid.transform.Find(SingletonMonoBehaviour<UserService>.Instance.Player.RealmId.ToString());

        // Starts the carousel on the player's own realm, found as the grid child named with its
        // id.
        carouselCenterOnChild.CenterOn(realmIdTransform);
    }
    
    public void OnArrowClick(GameObject gameObject)
    {
        UICenterOnChild centerChild = carouselCenterOnChild;
        int thisIndex               = carouselIndex;
        // Steps the index one place, staying within 1 to 6, and centers on the grid child of that
        // name; e.g. ArrowR at 6 stays at 6. carouselIndex itself changes only in onCenter.
        if (gameObject.name == "ArrowL" )
        {
            if (thisIndex > 1)
            {
                thisIndex--;
            }
        }
        if (gameObject.name == "ArrowR" )
        {
            if (thisIndex < 6)
            {
                thisIndex++;
            }
        }
        Transform indexTransform = carouselGrid.transform.Find(thisIndex.ToString());
        centerChild.CenterOn(indexTransform);
    }
}
