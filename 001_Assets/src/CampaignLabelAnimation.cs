/*
 * Shows the labels of the quest campaigns active for a stage's or an area's chapter, using up to
 * two sprites. The InitializeBy overloads find the chapter through the UserService maps and fetch
 * its campaigns from CampaignService, and Initialize hides the object when the list is empty. With
 * three or more campaigns the Animator's events are switched on. Each event then calls
 * OnChangedLabel, which swaps the next campaign into one sprite and cycles through the whole list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class CampaignLabelAnimation : MonoBehaviour {

    private Animator animator;
    /// <summary>
    /// Looks up the Animator on first access and caches it.
    /// </summary>
    public Animator Animator {
        get { return animator ?? (animator = GetComponent<Animator>()); }
    }

    /// <summary>
    /// Indexing this map throws KeyNotFoundException for any campaign type not listed here.
    /// </summary>
    private static readonly Dictionary<QuestCampaignType, string> QUEST_CAMPAIGN_SPRITE_NAMES = new Dictionary<QuestCampaignType, string>() {
        { QuestCampaignType.HalfConsumeStamina, "APDownLabel" },
        { QuestCampaignType.FeverRateUp, "FeverUpLabel" },
        { QuestCampaignType.RareAppearanceRateUp, "RareUpLabel" },
        { QuestCampaignType.DropRateUp, "DropUpLabel" },
        { QuestCampaignType.ExpRateUp, "EXPUpLabel" },
    };

    private List<QuestCampaign> campaigns;
    /// <summary>
    /// Two fixed slots, filled in InitializeCore from the children named Label1 and Label2.
    /// </summary>
    private UISprite[] sprites = new UISprite[2];

    /// <summary>
    /// Counts label swaps; whether it is even or odd picks the sprite to update.
    /// </summary>
    private int index;

    public void InitializeBy(Stage stage) {
        Area area = null;
        // Returns without changing visibility if the stage's area, or that area's chapter, is not
        // in the user's maps.
        if (!SingletonMonoBehaviour<UserService>.Instance.AreaMap.TryGetValue(stage.Master.AreaId, out area)) {
            return;
        }
        Chapter chapter = null;
        if (!SingletonMonoBehaviour<UserService>.Instance.ChapterMap.TryGetValue(area.Master.ChapterId, out chapter)) {
            return;
        }
        var campaigns = SingletonMonoBehaviour<CampaignService>.Instance.GetValidQuestCampaigns(chapter.Type);
        Initialize(campaigns);
    }

    public void InitializeBy(Area area) {
        Chapter chapter = null;
        if (!SingletonMonoBehaviour<UserService>.Instance.ChapterMap.TryGetValue(area.Master.ChapterId, out chapter)) {
            return;
        }
        var campaigns = SingletonMonoBehaviour<CampaignService>.Instance.GetValidQuestCampaigns(chapter.Type);
        Initialize(campaigns);
    }

    public void Initialize(List<QuestCampaign> campaigns) {
        // Events are switched off first, so any rotation left from an earlier call stops until
        // InitializeCore turns it back on.
        Animator.fireEvents = false;
        
        if (campaigns.Count > 0) {
            gameObject.SetActive(true);
            InitializeCore(campaigns);
        }
        else {
            gameObject.SetActive(false);
            return;
        }
    }

    public void InitializeCore(List<QuestCampaign> campaigns) {
        this.campaigns = campaigns;

        // Guard for direct callers, since Initialize already filters out empty lists.
        if (this.campaigns.Count == 0) {
            return;
        }

        for (int i = 0; i < sprites.Length; ++i) {
            sprites[i] = transform.Find("Label" + (i + 1)).GetComponent<UISprite>();
        }

        switch (this.campaigns.Count) {
        case 1:
            sprites[0].gameObject.SetActive(true);
            sprites[1].gameObject.SetActive(false);
            sprites[0].spriteName = QUEST_CAMPAIGN_SPRITE_NAMES[this.campaigns[0].Type];
            // A single label needs no animation, so the Animator is disabled.
            Animator.enabled = false;
            break;
        case 2:
            sprites[0].gameObject.SetActive(true);
            sprites[1].gameObject.SetActive(true);
            sprites[0].spriteName = QUEST_CAMPAIGN_SPRITE_NAMES[this.campaigns[0].Type];
            sprites[1].spriteName = QUEST_CAMPAIGN_SPRITE_NAMES[this.campaigns[1].Type];
            // Both campaigns stay on screen at once, so no label swapping is needed.
            Animator.fireEvents = false;
            break;
        default:
            sprites[0].gameObject.SetActive(true);
            sprites[1].gameObject.SetActive(true);
            sprites[0].spriteName = QUEST_CAMPAIGN_SPRITE_NAMES[this.campaigns[0].Type];
            sprites[1].spriteName = QUEST_CAMPAIGN_SPRITE_NAMES[this.campaigns[1].Type];
            // Only this branch lets animation events reach OnChangedLabel.
            Animator.fireEvents = true;
            break;
        }
    }

    public void OnChangedLabel() {
        // The sprite slot alternates with index, while the campaign picked continues after the two
        // shown at first. With three campaigns, index 0 puts campaign 2 on sprite 0, index 1 puts
        // campaign 0 on sprite 1, and index 2 puts campaign 1 on sprite 0.
        sprites[index % sprites.Length].spriteName = QUEST_CAMPAIGN_SPRITE_NAMES[campaigns[(index + sprites.Length) % campaigns.Count].Type];
        ++index;
    }
}
