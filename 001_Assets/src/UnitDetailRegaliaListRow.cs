using UnityEngine;

/// <summary>
/// ユニット詳細に並ぶ装備中のレガリア(アイコン・名前・メイン効果)
/// </summary>
public class UnitDetailRegaliaListRow : ScrollViewItem
{
	[SerializeField] RegaliaIconPart iconPart;
	[SerializeField] UILabel titleLabel;
	[SerializeField] RegaliaMainEffectPart mainEffectPart;

	public void Prepare(Regalia regalia)
	{
		iconPart.Prepare(regalia);
		titleLabel.text = regalia.TitleLabel();
		mainEffectPart.Prepare(regalia);
	}
}
