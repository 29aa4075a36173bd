using System;
using UnityEngine;

/**
 * レガリア一覧の一行
 * アイコン・名前・メイン効果・装備中の印を出し、選べない時は理由を覆いに出す
 */
public class RegaliaListRow : ScrollViewItem
{
	[SerializeField] RegaliaIconPart iconPart;
	[SerializeField] UILabel titleLabel;
	[SerializeField] RegaliaMainEffectPart mainEffectPart;
	[SerializeField] GameObject equipObject;
	[SerializeField] GameObject newObject;
	[SerializeField] GameObject lockObject;
	[SerializeField] UILabel lockLabel;
	[SerializeField] SelectBadgePart selectBadgePart;

	/** 表示しているレガリア */
	public Regalia target;

	Action<RegaliaListRow> onClick;

	public SelectBadgePart SelectBadgePart
	{
		get { return selectBadgePart; }
	}

	/** 選べない理由があるか */
	public bool IsLocked { get; private set; }

	public void Prepare(Regalia regalia)
	{
		target = regalia;
		iconPart.Prepare(regalia);
		titleLabel.text = regalia.TitleLabel();
		mainEffectPart.Prepare(regalia);
		equipObject.SetActive(regalia.IsEquip);
		newObject.SetActive(regalia.IsNew);
		selectBadgePart.Hide();
		SetLock(null);
	}

	/** 選べない理由を出す(nullなら選べる) */
	public void SetLock(string reason)
	{
		IsLocked = reason != null;
		lockObject.SetActive(IsLocked);
		lockLabel.text = reason ?? string.Empty;
	}

	/** 押された時(選べる時だけ) */
	public void SetOnClick(Action<RegaliaListRow> onClick)
	{
		this.onClick = onClick;
		GetComponent<UIButton>().SetOnClick(OnRowClick);
	}

	void OnRowClick()
	{
		if (IsLocked || onClick == null) {
			return;
		}
		onClick(this);
	}
}
