using UnityEngine;

/// <summary>
/// 選んで埋めるアイコン(進化素材の枠)
/// 未選択の間は画像を薄く出し、選択を促す印を出す
/// </summary>
public class RegaliaSelectableIconPart : MonoBehaviour
{
	static readonly Color BLANK_COLOR = new Color(1f, 1f, 1f, 0.4f);

	[SerializeField] UI2DSprite iconSprite;
	[SerializeField] UISprite iconBackgroundSprite;
	[SerializeField] GameObject selectMarkObject;

	/// <summary>
	/// 素材を出す。isItemなら一般アイテム、でなければレガリア素材
	/// </summary>
	public void Prepare(Item item, bool isItem)
	{
		SetIconSprite(item.SpritePath);
		if (isItem) {
			iconBackgroundSprite.spriteName = ItemIconPart.GetDisplayRarityPath(ItemIconPart.DisplayRarity.Normal);
		} else {
			var rarityId = item.Params == null ? 0 : item.Params.CastGetValue<int>("rarity_id", 0);
			iconBackgroundSprite.spriteName = RegaliaUtil.GetIconBackgroundSprite(rarityId);
		}
	}

	public void SetIconSprite(SpritePath spritePath)
	{
		iconSprite.LazyLoad(spritePath);
	}

	/// <summary>
	/// isBlankなら画像を薄くし、isFilledでなければ選択を促す印を出す
	/// </summary>
	public void SetBlank(bool isBlank, bool isFilled)
	{
		iconSprite.color = isBlank ? BLANK_COLOR : Color.white;
		selectMarkObject.SetActive(!isFilled);
	}
}
