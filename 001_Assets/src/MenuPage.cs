/*
 * Builds the other-menu page, whose entries lead to other screens. Prepare resets the list scroll
 * bar, loads bundles, registers the sliding list and slides it in. Most tap handlers push this
 * page on the shared stack and call Teardown so it slides out, then build the next page's prefab
 * and call its Prepare. The topic, help, site, rule and inquiry handlers open an overlay or a URL
 * and leave the menu in place.
 */
using System;
using UniRx;
using UnityEngine;


public class MenuPage : Page
{
    public static MenuPage Create()
    {
        var anchor = new Page.Anchor(0, +193, 0, -193);
        var obj = PreparePrefab("OtherMenu/Prefabs", "OtherMenu", manager.L2Object, anchor);
        return obj.GetComponent<MenuPage>();
    }

    public override void Prepare()
    {
        PerformanceService.Instance.WasteEnergy(this);
        UseSubHeader("メニュー");
        UseBGM(PageBgm.MyPage);
        UseBackground("MyPage/Common");
        HideSubFooter();
        // The scroll bar value is reset to 0 each time the menu is prepared.
        transform.Find("list/Scroll Bar").gameObject.GetComponent<UIScrollBar>().value=0f;

        PrepareAssetBundle().Done(() =>
        {
            PreparePart();
            Prepared();
            Enable();
            SlideInAll().Done(() =>
            {
                // Buttons are enabled again only after the slide-in completes.
                manager.EnableOtherButtons("6_etc");
                PerformanceService.Instance.RestituteEnergy(this);
            });
        })
        ;
    }

    public override void Teardown()
    {
        // The page is disabled only once the slide-out completes.
        SlideOutAll().Done(() =>
        {
            Disable();
        });
    }

    private void PreparePart()
    {
        var menuList = transform.Find("list").gameObject;
        // The list slides between a point 1000 units to the right and the page origin.
        AddPart(menuList, transform.TransformPoint(new Vector3(1000,0)), transform.TransformPoint(Vector3.zero));
    }

    public void OnPlayerInformationTap()
    {
        // Each navigation handler here pushes this page before Teardown and before building the
        // next page.
        stack.Push(this);
        Teardown();

        var anchor = new Page.Anchor(0, 0, 0, 0);
        var obj = PreparePrefab("OtherMenu/Prefabs/Friend", "PlayerInformationPanel", manager.L2Object, anchor);
        obj.GetComponent<PlayerInformationPage>().Prepare(UserService.Instance.Player);
    }

    public void OnFriendMenuTap()
    {
        stack.Push(this);
        Teardown();

        var anchor = new Anchor(0, 193, 0, -193);
        var obj = PreparePrefab("OtherMenu/Prefabs/Friend", "FriendMenu", manager.L2Object, anchor);
        obj.GetComponent<FriendMenuPage>().Prepare();
    }

    public void OnRegaliaListTap()
    {
        stack.Push(this);
        Teardown();

        RegaliaListPage.Show();
    }

    public void OnItemListTap()
    {
        stack.Push(this);
        Teardown();

        var page = ItemListCategoryPage.Create();
        page.Prepare();
    }

    public void OnShopTap()
    {
        stack.Push(this);
        Teardown();

        var anchor = new Anchor(0, 0, 0, 0);
        var obj = PreparePrefab("Shop/Prefabs", "ShopCategoryPanel", manager.L2Object, anchor);
        obj.GetComponent<ShopCategoryPage>().Prepare();
    }

    public void OnItemTradeTap()
    {
        stack.Push(this);
        Teardown();
        // Opens the exchange screen on the medal page with its default first tab.
        ItemTradesPage.Show(ItemTradesPage.MEDAL_PAGE_ID);
    }

    public void OnTopicTap()
    {
        // There is no push or teardown here, so the menu stays up.
        TopicListPage.PrepareTopicListPage();
    }

    public void OnStoryTap()
    {
        stack.Push(this);
        Teardown();

        var anchor = new Anchor(0, 193, 0, -193);
        var obj = PreparePrefab("OtherMenu/Prefabs/Story", "StoryLog", manager.L2Object, anchor);
        obj.GetComponent<ArchivedStoryPage>().Prepare();
    }

    public void OnOptionTap()
    {
        stack.Push(this);
        Teardown();

        var anchor = new Page.Anchor(0, 193, 0, -193);
        var obj = PreparePrefab("OtherMenu/Prefabs/Option", "Option", manager.L2Object, anchor);
        obj.GetComponent<ConfigurationPage>().Prepare();
    }

    public void OnAlbumTap()
    {
        stack.Push(this);
        Teardown();

        var anchor = new Anchor(0, 193, 0, -193);
        var obj = PreparePrefab("OtherMenu/Prefabs/PictureBook/Unit", "PictureBookUnit", manager.L2Object, anchor);
        obj.GetComponent<AlbumCategoryPage>().Prepare();
    }

    public void OnPasswordSettingTap()
    {
        stack.Push(this);
        Teardown();

        var anchor = new Page.Anchor(0, 0, 0, 0);
        var obj = PreparePrefab("OtherMenu/Prefabs/ModelChange", "ModelChangeSettingPanel", manager.L2Object, anchor);
        obj.GetComponent<TakeOverPasswordSettingPage>().Prepare();
    }

    public void OnHelpTap()
    {
        // Opens a URL from settings without leaving the page.
        Application.OpenURL(Setting.Instance.HelpSiteURL);
    }

    public void OnOfficialSiteTap()
    {
        Application.OpenURL(Setting.Instance.OfficialSiteURL);
    }

    public void OnRuleTap()
    {
        TermsOfServicePopup.Instance.Open(IsOpenCloseButton: true);
    }

    public void OnInquiryTap()
    {
        InquiryPopup.Instance.Open();
    }

    public void OnChangeRealmTap()
    {
        var anchor = new Page.Anchor(0, +193, 0, -205);
        // Uses GoToNextPage instead of pushing and tearing down here; Prepare runs when the
        // observable yields the page.
        GoToNextPage<RealmSelectPage>("Realm/Prefabs", "RealmSelectPanel", manager.L2Object, anchor).Subscribe(page =>
        {
            page.Prepare();
        });
    }

    public void OnAchievementTap()
    {
        // Unauthenticated users are asked first, and the achievements UI opens only from the
        // confirm's Done callback.
        if (!SocialPlatformService.Instance.IsAuthenticated())
        {
            var socialPlatformName = "Google Play ゲーム";
            var message = string.Format("{0}\nにログインしますか？", socialPlatformName);
            Popup.Instance.Confirm(message).Done(() =>
            {
                OnAchievementTapWhenAuthenticated();
            });

            return;
        }

        OnAchievementTapWhenAuthenticated();
    }

    private void OnAchievementTapWhenAuthenticated()
    {
        // The orientation is captured before the UI is shown and restored in the callback for
        // every result.
        var defaultOrientation = Screen.orientation;
        SocialPlatformService.Instance.ShowAchievementsUI(result =>
        {
            Screen.orientation = defaultOrientation;
            // A failed show disables the social platform; a successful one enables it only if
            // authentication now holds.
            if (!result)
            {
                Popup.Instance.Message(string.Format("ログインに失敗しました"));
                SocialPlatformService.Instance.SetDisable(true);
            }
            else if (SocialPlatformService.Instance.IsAuthenticated())
            {
                SocialPlatformService.Instance.SetDisable(false);
            }
            else
            {
                SocialPlatformService.Instance.SetDisable(true);
            }
        });
    }

    public void OnStampSettingTap()
    {
        stack.Push(this);
        Teardown();

        var anchor = new Anchor(0, 193, 0, -193);
        var obj = PreparePrefab("OtherMenu/Prefabs/Stamp", "StampSetting", manager.L2Object, anchor);
        obj.GetComponent<StampSettingPage>().Prepare();
    }
}
