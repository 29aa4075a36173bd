/*
 * Holds a player's login bonus state: the current day index, the accumulated login count, the
 * campaign and its story lines. FromResponse builds the campaign first, then the stories, and only
 * then lets each story fill its text placeholders. That step reads Campaign, Accumulation and the
 * day's reward through this object. WillFetchAssetBundle queues every story's image, face and
 * position assets, plus the assets of every campaign reward.
 */
using System.Collections.Generic;
using UniLinq;

public class LoginBonusItem
{
    /// <summary>
    /// ストーリを一日単位で分けたときの分割番号
    /// ボーナスの毎日のストーリ識別に使用
    /// </summary>
    public int BonusIndex { get; set; }

    /// <summary>
    /// 今まで貯めたログイン回数
    /// </summary>
    public int Accumulation { get; set; }
    public LoginBonusCampaign Campaign { get; set; }
    public List<LoginBonusStory> StoryList { get; set; }

    /// <summary>
    /// 現在のボーナス報酬
    /// </summary>
    public LoginBonusItemMaster Master
    {
        // The result is null when no reward has this index. If several rewards share the index,
        // the first in list order is used.
        get { return Campaign.ItemList.Where(master => master.BonusIndex == BonusIndex).FirstOrDefault(); }
    }

    /// <summary>
    /// 次の日のボーナス報酬
    /// </summary>
    public LoginBonusItemMaster NextMaster
    {
        get
        {
            // After the last day this wraps to day 1. For example, with rewards for days 1 to 7
            // and BonusIndex 7, day 8 is missing, so day 1's reward is returned. The result is
            // null only when both are missing.
            var master = Campaign.ItemList.Where(_master => _master.BonusIndex == BonusIndex + 1).FirstOrDefault();
            if (master == null)
            {
                master = Campaign.ItemList.Where(_master => _master.BonusIndex == 1).FirstOrDefault();
            }
            return master;
        }
    }

    public LoginBonusItem()
    {
    }

    public LoginBonusItem(API.LoginBonusItemResponse response) : this()
    {
        FromResponse(response);
    }

    public void FromResponse(API.LoginBonusItemResponse response)
    {
        BonusIndex = response.BonusIndex;
        Accumulation = response.Accumulation;
        Campaign = new LoginBonusCampaign(response.Campaign);
        StoryList = response.Stories.Select(story => new LoginBonusStory(story)).ToList();
        StoryList.ForEach(story => story.ReplacePlaceholder(this));
    }

    public void WillFetchAssetBundle()
    {
        StoryList.ForEach(story => {
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(story.ImagePath);
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(story.FaceImagePath);
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(story.ImagePositionModelPath);
        });
        Campaign.ItemList.ForEach(masterItem => {
            // Each reward's TypeId, child master id and Params decide what gets queued. Params
            // must be this dictionary type or the cast throws.
            Item.WillFetchAssetBundle((ItemType)masterItem.Item.TypeId, masterItem.Item.ChildMasterId, (Dictionary<string, object>)masterItem.Item.Params);
        });
    }
}
