using UnityEngine;

/// <summary>
/// レアリティのアイコン(レアリティごとのスプライトに切り替える)
/// </summary>
public class UnitRarityIcon : MonoBehaviour
{
    private const string SPRITE_NAME_FORMAT = "Rarity{0}";

    public void SetRarity(int rarityId)
    {
        var sprite = GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = string.Format(SPRITE_NAME_FORMAT, rarityId);
        }
    }
}
