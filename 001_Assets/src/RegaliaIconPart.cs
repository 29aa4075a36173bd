using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// レガリアのアイコン(画像・レアリティ背景・レアリティ・進化回数)
/// </summary>
public class RegaliaIconPart : MonoBehaviour
{
	public UI2DSprite iconSprite;
	public UISprite iconBackgroundSprite;
	public UnitRarityIcon rarityIconPart;
	public UILabel evolutionLabel;

	public void Prepare(Regalia regalia)
	{
		SetView(regalia.IconPath, regalia.RarityId, regalia.EvolutionCount);
	}

	/// <summary>
	/// 報酬などのレガリア(アイテムのパラメータに種類と品質がある)
	/// </summary>
	public void Prepare(API.RegaliaDetailDataResponse regalia, Dictionary<string, object> parameters)
	{
		SetView(RegaliaUtil.GetIconPath(parameters), regalia.RarityId, 0);
	}

	/// <summary>
	/// マスターと品質だけで出す(進化回数なし)
	/// </summary>
	public void PrepareSimple(RegaliaMasterData master, int qualityTypeId)
	{
		SetView(RegaliaUtil.GetIconPath(master.TypeId, qualityTypeId), master.RarityId, 0);
	}

	private void SetView(SpritePath iconPath, int rarityId, int evolutionCount)
	{
		iconSprite.enabled = true;
		iconSprite.LazyLoad(iconPath);
		iconBackgroundSprite.SetActiveSafe(true);
		iconBackgroundSprite.spriteName = RegaliaUtil.GetIconBackgroundSprite(rarityId);
		rarityIconPart.gameObject.SetActive(rarityId > 0);
		rarityIconPart.SetRarity(rarityId);
		evolutionLabel.gameObject.SetActive(evolutionCount > 0);
		evolutionLabel.text = RegaliaUtil.EvolutionCountLabel(evolutionCount);
	}
}
