using System.Collections.Generic;

/// <summary>
/// アセットのパス
/// </summary>
public static class AssetPath
{
    private static readonly string BGM_PATH_FORMAT                  = "Sounds/Bgm/{0}";
    private static readonly string BACKGROUND_PATH_FORMAT           = "Sprites/Background/{0}";
    private static readonly string CHAPTER_BACKGROUND_NAME_FORMAT   = "Quest/BG{0}";
    private static readonly string STAGE_SELECT_AREA_PATH_FORMAT    = "Sprites/Quest/StageSelect/Area{0}";
    private static readonly string CHAPTER_BANNER_PATH_FORMAT       = "Sprites/Quest/Banner/Chapter{0}";
    private static readonly string ITEM_FOLDER_PATH_FORMAT          = "Items/{0}";
    private static readonly string ITEM_DESCRIPTION_PATH_FORMAT     = "Masters/Item/Description/{0}";
    private static readonly string ITEM_SIMPLE_DESCRIPTION_FORMAT   = "Masters/Item/SimpleDescription/{0}";
    private static readonly string BASE_EFFECT_ICON_PATH_FORMAT     = "Items/AbilityIcon/ArtEffect/{0}";
    private static readonly string STORY_IMAGE_PATH_FORMAT          = "Sprites/Story/Character/{0}";
    private static readonly string STORY_FACE_PATH_FORMAT           = "Sprites/Story/Face/{0}";
    private static readonly string IMAGE_POSITION_MODEL_PATH_FORMAT = "Datas/Story/Position/{0}";
    private static readonly string DELIVERY_ITEM_ICON_PATH_FORMAT   = "Sprites/Event/Delivery/Item/{0}";

    public static string GetBgm(string bgmName)
    {
        return string.Format(BGM_PATH_FORMAT, bgmName);
    }

    public static string GetBackground(string backgroundName)
    {
        return string.Format(BACKGROUND_PATH_FORMAT, backgroundName);
    }

    public static string GetChapterBackground(int chapterId)
    {
        return GetBackground(string.Format(CHAPTER_BACKGROUND_NAME_FORMAT, chapterId));
    }

    public static string GetQuestStageSelectArea(int chapterId)
    {
        return string.Format(STAGE_SELECT_AREA_PATH_FORMAT, chapterId);
    }

    public static string GetQuestStageSelectArea(Area area)
    {
        return GetQuestStageSelectArea(area.ChapterId);
    }

    public static string GetEventChapterAreaBanner(int chapterId)
    {
        return string.Format(CHAPTER_BANNER_PATH_FORMAT, chapterId);
    }

    /// <summary>
    /// アイテムのアイコンのアセットバンドル
    /// childMasterId が -1 なら種類ごとのまとまり
    /// </summary>
    public static string GetItem(ItemType itemType, int childMasterId, Dictionary<string, object> parameters = null)
    {
        if (childMasterId < 0 && !IsCommonIcon(itemType)) {
            return string.Format(ITEM_FOLDER_PATH_FORMAT, itemType).ToLower();
        }
        return Item.FindSpritePath(itemType, childMasterId, parameters).AssetPath.ToLower();
    }

    // アイテムごとでなく種類ごとに同じアイコン
    private static bool IsCommonIcon(ItemType itemType)
    {
        switch (itemType) {
        case ItemType.LunaStone:
        case ItemType.Zeru:
        case ItemType.ContributionPoint:
        case ItemType.FreeGachaPoint:
        case ItemType.BgMusicItem:
            return true;
        default:
            return false;
        }
    }

    public static string GetItemDescription(ItemType itemType)
    {
        return string.Format(ITEM_DESCRIPTION_PATH_FORMAT, itemType);
    }

    public static string GetItemSimpleDescription(ItemType itemType)
    {
        return string.Format(ITEM_SIMPLE_DESCRIPTION_FORMAT, itemType);
    }

    public static string GetBaseEffectIconPath(int typeId)
    {
        return string.Format(BASE_EFFECT_ICON_PATH_FORMAT, typeId);
    }

    public static string StoryImagePath(int imageId)
    {
        return string.Format(STORY_IMAGE_PATH_FORMAT, imageId);
    }

    public static string StoryFacePath(int imageId)
    {
        return string.Format(STORY_FACE_PATH_FORMAT, imageId);
    }

    public static string ImagePositionModelPath(int imageId)
    {
        return string.Format(IMAGE_POSITION_MODEL_PATH_FORMAT, imageId);
    }

    public static string DeliveryItemIconPath(int deliveryItemId)
    {
        return string.Format(DELIVERY_ITEM_ICON_PATH_FORMAT, deliveryItemId);
    }

    public static string DeliveryItemIconAssetBundlePath(int deliveryItemId)
    {
        return DeliveryItemIconPath(deliveryItemId).ToLower();
    }
}
