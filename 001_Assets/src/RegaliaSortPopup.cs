using System;
using UniRx;
using UnityEngine;

/// <summary>
/// レガリア一覧の並び替え・絞り込みポップアップ
/// OKで設定を保存し、変わっていれば OnChangeAsObservable に流す
/// </summary>
public class RegaliaSortPopup : PopupComponent
{
	enum TabMode
	{
		Sort,
		Filter,
	}

	static readonly string[] FILTER_GROUP_NAMES = {
		"FilterByType",
		"FilterByRank",
		"FilterByRare",
		"FilterByEquipRealm",
		"FilterByEquipJob",
		"FilterByEquipAttribute",
		"FilterByComposite",
		"FilterByEvolution",
	};

	static readonly Type[] FILTER_ENUM_TYPES = {
		typeof(RegaliaFilterByType),
		typeof(RegaliaFilterByRank),
		typeof(RegaliaFilterByRare),
		typeof(RegaliaFilterByEquipRealm),
		typeof(RegaliaFilterByEquipJob),
		typeof(RegaliaFilterByEquipAttribute),
		typeof(RegaliaFilterByComposite),
		typeof(RegaliaFilterByEvolution),
	};

	static RegaliaFilterSetting filterSetting;

	/// <summary>
	/// 絞り込み設定(一覧で共有する)
	/// </summary>
	public static RegaliaFilterSetting FilterSetting
	{
		get { return filterSetting ?? (filterSetting = new RegaliaFilterSetting()); }
	}

	RegaliaSortSetting sortSetting;
	bool withFilter;
	AsyncSubject<UniRx.Unit> onChange;

	public static RegaliaSortPopup Create(RegaliaSortSetting sortSetting, bool withFilter)
	{
		var popup = PreparePopupPrefab<RegaliaSortPopup>("Regalia/Prefabs", "RegaliaSortPopup", Page.manager.L5Object);
		popup.sortSetting = sortSetting;
		popup.withFilter = withFilter;
		popup.onChange = new AsyncSubject<UniRx.Unit>();
		return popup;
	}

	public IObservable<UniRx.Unit> OnChangeAsObservable()
	{
		return onChange.AsObservable();
	}

	Transform PopupTransform
	{
		get { return transform.Find("PopUp"); }
	}

	UIButton FindButton(string path)
	{
		return PopupTransform.Find(path).GetComponent<UIButton>();
	}

	UIButton SortByButton(RegaliaSortBy sortBy)
	{
		return FindButton("SortSettingView/SortBy/" + sortBy);
	}

	UIButton SortOrderButton(RegaliaSortOrder sortOrder)
	{
		return FindButton("SortSettingView/SortOrder/" + sortOrder);
	}

	UIButton FilterButton(int filter, int no)
	{
		return FindButton(string.Format("FilterSettingView/Scroll View/FilterDetail/{0}/{1}", FILTER_GROUP_NAMES[filter], no));
	}

	protected override void PrepareOnce()
	{
		foreach (RegaliaSortBy sortBy in Enum.GetValues(typeof(RegaliaSortBy))) {
			var key = sortBy;
			SortByButton(key).SetOnClick(() => OnClickSortBy(key));
		}
		foreach (RegaliaSortOrder sortOrder in Enum.GetValues(typeof(RegaliaSortOrder))) {
			var key = sortOrder;
			SortOrderButton(key).SetOnClick(() => OnClickSortOrder(key));
		}
		for (int filter = 0; filter < RegaliaFilter.Count; filter++) {
			for (int no = 0, count = Enum.GetValues(FILTER_ENUM_TYPES[filter]).Length; no < count; no++) {
				var f = filter;
				var n = no;
				FilterButton(f, n).SetOnClick(() => OnClickFilter(f, n));
			}
		}
		FindButton("PopUpTab/SortTab").SetOnClick(() => SwitchTab(TabMode.Sort));
		FindButton("PopUpTab/FilterTab").SetOnClick(() => SwitchTab(TabMode.Filter));
		FindButton("FilterSettingView/SelectAllButton").SetOnClick(() => OnClickSelectAll(true));
		FindButton("FilterSettingView/ClearAllButton").SetOnClick(() => OnClickSelectAll(false));
		FindButton("OKButton").SetOnClick(OnClickOk);
		FindButton("CancelButton").SetOnClick(OnClickCancel);

		OnPrepareAsObservable().Subscribe(_ => {
			sortSetting.Load();
			FilterSetting.Load();
			PopupTransform.Find("PopUpTab/FilterTab").gameObject.SetActive(withFilter);
			UpdateSortButtons();
			UpdateFilterButtons();
			SwitchTab(TabMode.Sort);
			SetBackKey(OnClickCancel);
		});
	}

	void SwitchTab(TabMode mode)
	{
		var isSort = mode == TabMode.Sort;
		PopupTransform.Find("SortSettingView").gameObject.SetActive(isSort);
		PopupTransform.Find("FilterSettingView").gameObject.SetActive(!isSort);
		FindButton("PopUpTab/SortTab").isEnabled = !isSort;
		FindButton("PopUpTab/FilterTab").isEnabled = isSort;
	}

	void OnClickSortBy(RegaliaSortBy sortBy)
	{
		sortSetting.SortBy = sortBy;
		UpdateSortButtons();
	}

	void OnClickSortOrder(RegaliaSortOrder sortOrder)
	{
		sortSetting.SortOrder = sortOrder;
		UpdateSortButtons();
	}

	/// <summary>
	/// 選ばれているボタンは押せなくする
	/// </summary>
	void UpdateSortButtons()
	{
		foreach (RegaliaSortBy sortBy in Enum.GetValues(typeof(RegaliaSortBy))) {
			SortByButton(sortBy).isEnabled = sortBy != sortSetting.SortBy;
		}
		foreach (RegaliaSortOrder sortOrder in Enum.GetValues(typeof(RegaliaSortOrder))) {
			SortOrderButton(sortOrder).isEnabled = sortOrder != sortSetting.SortOrder;
		}
	}

	void OnClickFilter(int filter, int no)
	{
		var flags = FilterSetting.SettingFilters;
		flags.ChangeFlag(filter, no, !flags.GetFlag(filter, no));
		UpdateFilterButtons();
	}

	void OnClickSelectAll(bool flag)
	{
		FilterSetting.SettingFilters.ResetAllFilter(flag);
		UpdateFilterButtons();
	}

	/// <summary>
	/// 有効な絞り込みのボタンを明るく出す
	/// </summary>
	void UpdateFilterButtons()
	{
		var flags = FilterSetting.SettingFilters;
		for (int filter = 0; filter < RegaliaFilter.Count; filter++) {
			for (int no = 0, count = Enum.GetValues(FILTER_ENUM_TYPES[filter]).Length; no < count; no++) {
				var button = FilterButton(filter, no);
				button.defaultColor = flags.GetFlag(filter, no) ? Color.white : Color.gray;
				button.UpdateColor(true);
			}
		}
	}

	public void OnClickOk()
	{
		var change = false;
		if (FilterSetting.SettingFilters.IsDirty) {
			FilterSetting.Save();
			change = true;
		}
		if (sortSetting.IsDirty) {
			sortSetting.Save();
			change = true;
		}
		if (change) {
			onChange.OnNext(UniRx.Unit.Default);
		}
		onChange.OnCompleted();
		Close();
	}

	public void OnClickCancel()
	{
		sortSetting.Load();
		FilterSetting.Load();
		onChange.OnCompleted();
		Close();
	}
}
