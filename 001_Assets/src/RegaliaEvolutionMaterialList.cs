/*
 * Scroll list with one row for each item the base regalia's master requires for evolution. Each
 * row's select button opens an additive regalia picker. The picker shows regalias of the required
 * master, excluding the base itself and any of lower quality, and locks equipped, favorite or
 * already picked ones. Picking a regalia sets it on the row and goes back. IsValid holds only when
 * every row is satisfied.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;

public class RegaliaEvolutionMaterialList : VariableScrollViewBase<RegaliaEvolutionMaterialListRow> {
	private Regalia regalia;

	public void Prepare(Regalia regalia) {
		this.regalia = regalia;
		var items = regalia.Master.EvolutionMap.RequiredItems;

		Prepare(items.Count, (i, row) => {
			row.Prepare(regalia, items[i]);

			row.SelectButton.OnClickAsObservable(row).Subscribe(OnClickItem);
		});
	}

	/// <summary>
	/// 進化素材の条件をみたしているか
	/// </summary>
	/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
	public bool IsValid {
		get {
			return ItemList.All(row => {
				return row.IsValid;
			});
		}
	}

	/// <summary>
	/// 選択ボタンを押した時に呼び出される
	/// </summary>
	public void OnClickItem(RegaliaEvolutionMaterialListRow rowPart)
	{
		var builder = new RegaliaBasicListPage.ListBuilder();

		var listBuilder = builder.SetEmptyLabel("同ランク以上のレガリアがありません")
			.SetIsVisible(regalia => {
				// 素材レガリアと同じ素材
				if(regalia.MasterId != rowPart.RequiredItem.Id) {
					return false;
				}
				// 進化ベースのレガリアではない
				if(regalia.Id == this.regalia.Id) {
					return false;
				}
				// qualityが進化ベースのものより小さいもの
				if(regalia.QualityId < this.regalia.QualityId) {
					return false;
				}
					
				return true;
			})
			.SetLockChecker(regalia => {
				if(regalia.IsEquip) {
					return "装備中";
				} else if(regalia.IsFavorite) {
					return "お気に入り";
				}

				// 選択済み
				if (ItemList
					.Where (x => x.SelectRegalia != null)
					.Select (x => x.SelectRegalia.Id)
					.Contains (regalia.Id)
				) {
					return "選択済み";
				}

				return null;
			})
			.SetOnSelect(regalia => {
				rowPart.UpdateRegalia(regalia);
				Page.GoBackPage();
			});
		
		RegaliaBasicListPage.ChangePageAdditive(listBuilder, false);
	}
}
