using System;
using UniRx;
using UnityEngine;

/// <summary>
/// レガリアを装備する枠を選ぶポップアップ
/// 同じシリーズとぶつかる枠は選べない。枠を選ぶと閉じて番号を返す
/// </summary>
public class RegaliaSelectPopup : PopupComponent
{
	[SerializeField] UILabel messageLabel;
	[SerializeField] RegaliaSelectParts selectParts;
	[SerializeField] UIButton cancelButton;

	Unit unit;
	Regalia regalia;
	Action<int> onSelect;

	public static RegaliaSelectPopup Open(Unit unit, Regalia regalia, Action<int> onSelect)
	{
		var popup = PreparePopupPrefab<RegaliaSelectPopup>("Regalia/Prefabs", "RegaliaSelectPopup");
		popup.unit = unit;
		popup.regalia = regalia;
		popup.onSelect = onSelect;
		popup.Open();
		return popup;
	}

	protected override void PrepareOnce()
	{
		cancelButton.SetOnClick(() => Close());
		SetBackKey(() => Close());

		OnPrepareAsObservable().Subscribe(_ => {
			messageLabel.text = string.Format("{0}を装備する枠を選んでください", regalia.TitleLabel());
			selectParts.Prepare(unit.Regalias, unit.MaxRegaliaCount, OnSelect);
		});
	}

	void OnSelect(int index)
	{
		if (index >= unit.Regalias.Count) {
			return;
		}
		if (unit.Regalias.IsConflict(index, regalia)) {
			Popup.Instance.Message("同じシリーズのレガリアは装備できません");
			return;
		}
		Close();
		if (onSelect != null) {
			onSelect(index);
		}
	}
}
