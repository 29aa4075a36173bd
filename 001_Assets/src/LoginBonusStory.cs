/*
 * One line of login bonus story dialogue, with the ids used to find its character art, face
 * sprite, voice and position data. The path properties only build strings, which LoginBonusItem
 * uses to queue downloads. The Sprite and model properties load through ResourceService each time
 * they are read. ReplacePlaceholder rewrites Text using the owning LoginBonusItem.
 */
using Story;
using UnityEngine;

public class LoginBonusStory
{
    public string Text { get; set; }
    public int ImageId { get; set; }
    public string VoiceId { get; set; }
    public string FaceId { get; set; }

    public string ImagePath
    {
        get { return string.Format("Sprites/Story/Character/{0}", ImageId); }
    }

    public Sprite Image
    {
        get { return SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(ImagePath); }
    }

    public string FaceImagePath
    {
        // The face sheet is chosen by ImageId as well, and FaceId only selects the sprite within
        // it.
        get { return string.Format("Sprites/Story/Face/{0}", ImageId); }
    }

    public Sprite FaceImage
    {
        // FaceId is passed as the sprite name, so a null FaceId throws NullReferenceException
        // here.
        get { return SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(FaceImagePath, FaceId.ToString()); }
    }

    public string ImagePositionModelPath
    {
        get { return string.Format("Datas/Story/Position/{0}", ImageId); }
    }

    public CharacterPositionModel ImagePositionModel
    {
        get { return SingletonMonoBehaviour<ResourceService>.Instance.LoadScriptableObject<CharacterPositionModel>(ImagePositionModelPath); }
    }

    public LoginBonusStory()
    {
    }

    public LoginBonusStory(API.LoginBonusStoryResponse response) : this()
    {
        FromResponse(response);
    }

    public void FromResponse(API.LoginBonusStoryResponse response)
    {
        ImageId = response.ImageId;
        Text = response.Text;
        VoiceId = response.VoiceId;
        FaceId = response.FaceId;
    }

    public void ReplacePlaceholder(LoginBonusItem item)
    {
        switch (item.Campaign.BonusType)
        {
            case LoginBonusType.Accumulation1:
            case LoginBonusType.Accumulation2:
            case LoginBonusType.Accumulation3:
                // For the accumulation types, an Accumulation of 12 turns "total_login_day" into
                // "12".
                Text = Text.Replace("total_login_day", item.Accumulation.ToString());
                break;
            case LoginBonusType.Normal:
                var nextItem = item.NextMaster;
                // When there is no next reward at all, the next-item placeholder is left in the
                // text.
                if (nextItem != null)
                {
                    Text = Text.Replace("next_bonus_item_name", nextItem.Item.Name);
                }
                break;
            default:
                break;
        }
        // This runs last because "bonus_item_name" is the tail of "next_bonus_item_name".
        // Replacing it first would leave "next_" followed by today's reward name. Master must
        // exist, or this throws NullReferenceException.
        Text = Text.Replace("bonus_item_name", item.Master.Item.Name);
    }
}
