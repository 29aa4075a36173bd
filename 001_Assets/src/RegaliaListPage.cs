using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

/// <summary>
/// レガリア一覧ページ(装備・強化・進化のタブ)
/// タブごとの一覧は行置き場の行を借りて並べる
/// </summary>
public class RegaliaListPage : ObservablePage, IRegaliaItemListPage
{
	public enum ListCategory
	{
		Equipment,
		Composite,
		Evolution,
	}

	[SerializeField] RegaliaEquipmentList equipmentList;
	[SerializeField] RegaliaCompositeList compositeList;
	[SerializeField] RegaliaEvolutionList evolutionList;
	[SerializeField] RegaliaListItemPool itemPool;

	ListCategory category = ListCategory.Equipment;
	RegaliaSortSetting sortSetting;

	public static RegaliaListPage Show()
	{
		return Show(ListCategory.Equipment);
	}

	public static RegaliaListPage Show(ListCategory category)
	{
		var prefab = Page.PreparePrefab(
			"Regalia/Prefabs",
			"RegaliaListPanel",
			Page.manager.L2Object,
			new Page.Anchor(0, 0, 0, 0),
			false);
		var page = prefab.GetComponent<RegaliaListPage>();
		page.category = category;
		page.Prepare();
		return page;
	}

	RegaliaItemList CurrentList
	{
		get { return ListOf(category); }
	}

	RegaliaItemList ListOf(ListCategory listCategory)
	{
		switch (listCategory) {
			case ListCategory.Composite:
				return compositeList;
			case ListCategory.Evolution:
				return evolutionList;
			default:
				return equipmentList;
		}
	}

	protected override void PrepareOnce()
	{
		UseSubHeader("レガリア一覧");
		UseBGM(PageBgm.MyPage);

		sortSetting = new RegaliaSortSetting();
		UseSortButton(OnClickSort);

		PreparePart();
		PrepareTabs();

		this.OnPrepareAsObservable().Subscribe(_ => {
			UseBackground("MyPage/UnitBG");
			sortSetting.Load();
			RegaliaSortPopup.FilterSetting.Load();
			((Page)this).UseSortButton(sortSetting.SortByLabel, OnClickSort);
		});

		this.OnWillFetchResourceAsObservable().Subscribe(_ => {
			var paths = UserService.Instance.RegaliaMap.Values.Select(regalia => regalia.IconAssetBundlePath).Distinct().ToArray();
			ResourceService.Instance.WillFetch(paths);
			ResourceService.Instance.WillFetch(UnitAssetPath.EmptyIconPath);
		});

		this.OnPrepareAssetBundleAsObservable().Subscribe(_ => {
			equipmentList.Prepare(this);
			compositeList.Prepare(this);
			evolutionList.Prepare(this);
			ShowCategory(category);
		});

		this.OnTeardownAsObservable().Subscribe(_ => {
			CleanupItemList();
		});
	}

	void PreparePart()
	{
		var tween = transform.FindGameObject("Tween");
		AddPart(Page.Part.MoveHorizontal(tween, 1000f, 0f), false);
	}

	void PrepareTabs()
	{
		foreach (ListCategory listCategory in Enum.GetValues(typeof(ListCategory))) {
			var target = listCategory;
			var tab = transform.Find(string.Format("Tween/Tab/{0}", (int)target));
			tab.GetComponent<UIButton>().SetOnClick(() => ShowCategory(target));
		}
	}

	/// <summary>
	/// タブを切り替えて一覧を出す
	/// </summary>
	public void ShowCategory(ListCategory listCategory)
	{
		category = listCategory;
		foreach (ListCategory other in Enum.GetValues(typeof(ListCategory))) {
			var selected = other == listCategory;
			var tab = transform.Find(string.Format("Tween/Tab/{0}", (int)other));
			tab.GetComponent<UIButton>().isEnabled = !selected;
			if (!selected) {
				ListOf(other).Clear();
				ListOf(other).gameObject.SetActive(false);
			}
		}

		var list = CurrentList;
		list.Activate();
		UpdateItemList();
	}

	void UpdateItemList()
	{
		var list = CurrentList;
		var filters = RegaliaSortPopup.FilterSetting.CurrentFilters;
		var regalias = UserService.Instance.RegaliaMap.Values
			.Where(regalia => list.ItemFilter(regalia) && filters.IsFilteredRegalia(regalia))
			.ToList();
		regalias.Sort(sortSetting.Compare);

		itemPool.Prepare(regalias);
		list.PrepareLock(itemPool);
		list.SetEmptyLabel(UserService.Instance.RegaliaMap.Count == 0 ? "レガリアを所持していません" : "フィルタに適合したレガリアがありません");
		list.UpdateItemList(itemPool);
	}

	void OnClickSort()
	{
		var popup = RegaliaSortPopup.Create(sortSetting, true);
		popup.OnChangeAsObservable().Subscribe(_ => {
			((Page)this).UseSortButton(sortSetting.SortByLabel, OnClickSort);
			UpdateItemList();
		});
		popup.Open();
	}

	/// <summary>
	/// 一覧を片付ける
	/// </summary>
	public void CleanupItemList()
	{
		equipmentList.Clear();
		compositeList.Clear();
		evolutionList.Clear();
		itemPool.Teardown();
	}
}
