using System;
using System.Linq;

using API;
using UniRx;
using UnityEngine;

/// <summary>
/// ホーム・お知らせ・一覧に出すバナー
/// </summary>
public class Banner
{
    /// <summary>
    /// ホームでの配置場所
    /// </summary>
    public enum Location
    {
        None,
        Primary,
        Secondary,
        Quest,
    }

    /// <summary>
    /// クエストのバナーが無いときに出すバナー
    /// </summary>
    public static readonly int QUEST_DEFAULT_BANNER_ID = 1;

    /// <summary>
    /// ログインボーナス購入のバナー (購入できないときは出さない)
    /// </summary>
    public static readonly int PURCHASE_LOGIN_BONUS_ITEM_BANNER_ID = 2;

    private static readonly string BANNER_PATH_FORMAT = "Sprites/Banner/{0}/{1}";

    public Banner(BannerResponse response)
    {
        this.Id = response.Id;
        this.BannerId = response.BannerId;
        this.Name = response.Name;
        this.Description = response.Description;
        this.CommandType = response.CommandType;
        this.Command = response.Command;
        this.CommandId = response.CommandId;
        this.HomeLocation = ParseLocation(response.HomeLocation);
        this.SortOrder = response.SortOrder;
        this.Information = response.Information;
        this.ListView = response.ListView;
        this.BeginAt = response.BeginAt;
        this.EndAt = response.EndAt;
    }

    public int Id { get; private set; }
    public string BannerId { get; private set; }
    public string Name { get; private set; }
    public string Description { get; private set; }
    public string CommandType { get; private set; }
    public string Command { get; private set; }
    public int CommandId { get; private set; }
    public Location HomeLocation { get; private set; }
    public int SortOrder { get; private set; }
    public bool Information { get; private set; }
    public bool ListView { get; private set; }
    public int BeginAt { get; private set; }
    public int EndAt { get; private set; }

    /// <summary>
    /// お知らせから開いたときのお知らせ (タップで閉じる)
    /// </summary>
    public InformationPopup popup { get; set; }

    public bool HasEndAt
    {
        get { return this.EndAt > 0; }
    }

    /// <summary>
    /// 掲載期間中か
    /// </summary>
    public bool Enable
    {
        get {
            var now = TimeTools.NowServerTime;
            if (this.BeginAt > 0 && now < TimeTools.TimeAt(this.BeginAt)) {
                return false;
            }
            return !this.HasEndAt || now < TimeTools.TimeAt(this.EndAt);
        }
    }

    public string HomeBannerPath
    {
        get { return string.Format(BANNER_PATH_FORMAT, "Home", this.BannerId); }
    }

    public string HomeQuestBannerPath
    {
        get { return string.Format(BANNER_PATH_FORMAT, "HomeQuest", this.BannerId); }
    }

    public string InformationBannerPath
    {
        get { return string.Format(BANNER_PATH_FORMAT, "Information", this.BannerId); }
    }

    public string ListViewBannerPath
    {
        get { return string.Format(BANNER_PATH_FORMAT, "ListView", this.BannerId); }
    }

    /// <summary>
    /// バナーをタップしたときの動作
    /// </summary>
    public void SetClick()
    {
        switch (this.CommandType) {
        case "gacha":
            var callCategoryPage = Page.manager.ShowCallCategoryPage();
            Page.GoToRootPage(callCategoryPage).Subscribe(_ => {
                callCategoryPage.Prepare(this.CommandId, -1);
                ClosePopup();
            });
            break;
        case "event":
            var eventContext = SingletonMonoBehaviour<UserService>.Instance.GetEventById(this.CommandId);
            if (eventContext != null && eventContext.HomeBannerEnable) {
                Page.manager.CreateEventQuest(eventContext);
                ClosePopup();
            }
            break;
        case "link":
            if (string.IsNullOrEmpty(this.Command)) {
                break;
            }
            var message = string.IsNullOrEmpty(this.Name)
                ? "ブラウザを開きます。よろしいですか？"
                : string.Format("ブラウザで{0}を開きます。よろしいですか？", this.Name);
            Popup.Instance.Confirm(message).Done(() => {
                Application.OpenURL(this.Command);
            });
            break;
        default:
            break;
        }
    }

    private void ClosePopup()
    {
        if (this.popup != null) {
            this.popup.Close();
        }
    }

    private static Location ParseLocation(string location)
    {
        Location result;
        if (!string.IsNullOrEmpty(location) && Enum.TryParse(location, true, out result)) {
            return result;
        }
        return Location.None;
    }
}
