using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// お気に入りスタンプの選択パネル(A〜Eのタブに10個ずつ、お気に入りの並び順).
/// </summary>
public class StampSelectModel : MonoBehaviour, IStampSelectObserver
{
	public static readonly int STAMP_COUNT_PER_TAB = 10;
	public static readonly int TAB_COUNT = 5;
	public static readonly int FAVORITE_STAMP_COUNT = STAMP_COUNT_PER_TAB * TAB_COUNT;
	public static readonly int STAMP_LIST_COLUMN_COUNT = 5;

	static readonly string PREFAB_PATH = "Battle/Prefabs/Multi/StampSelect";

	[SerializeField]
	List<StampSelectGrid> gridList = new List<StampSelectGrid>();

	[SerializeField]
	List<UIButton> tabButtonList = new List<UIButton>();

	[SerializeField]
	GameObject settingBackground;

	readonly Subject<StampSelectItem> onSelectStamp = new Subject<StampSelectItem>();
	Action onTabChanged;

	public static StampSelectModel Create(Transform parent, Vector3 position)
	{
		var prefab = Resources.Load<GameObject>(PREFAB_PATH);
		var instance = NGUITools.AddChild(parent.gameObject, prefab);
		instance.transform.position = position;
		var model = instance.AddMissingComponent<StampSelectModel>();
		model.Prepare();
		return model;
	}

	void Prepare()
	{
		var userService = SingletonMonoBehaviour<UserService>.Instance;
		var stamps = userService.AvailableStampIds
			.Where(id => userService.StampMap.ContainsKey(id))
			.Take(FAVORITE_STAMP_COUNT)
			.Select(id => userService.StampMap[id])
			.ToList();
		for (int i = 0; i < gridList.Count; i++) {
			gridList[i].Prepare(this, stamps.Skip(i * STAMP_COUNT_PER_TAB).Take(STAMP_COUNT_PER_TAB));
		}
		for (int i = 0; i < tabButtonList.Count; i++) {
			int tabIndex = i;
			EventDelegate.Add(tabButtonList[i].onClick, () => ChangeTab(tabIndex));
		}
		ChangeTab(0);
	}

	void ChangeTab(int tabIndex)
	{
		for (int i = 0; i < gridList.Count; i++) {
			gridList[i].gameObject.SetActive(i == tabIndex);
		}
		if (onTabChanged != null) {
			onTabChanged();
		}
	}

	public void OnClickStamp(StampSelectItem stamp)
	{
		onSelectStamp.OnNext(stamp);
	}

	public IObservable<StampSelectItem> ObserveSelectStamp()
	{
		return onSelectStamp;
	}

	public void SetTabEvent(Action onTabChanged)
	{
		this.onTabChanged = onTabChanged;
	}

	public void UseSettingBG(bool isUse)
	{
		if (settingBackground != null) {
			settingBackground.SetActive(isUse);
		}
	}

	/// <summary>
	/// 全タブのスタンプ(並び順).
	/// </summary>
	public List<StampSelectItem> GetStampSelectItemsList()
	{
		return gridList.SelectMany(grid => grid.ItemList).ToList();
	}

	/// <summary>
	/// スタンプIDごとのスタンプ(スタンプの入っている所だけ).
	/// </summary>
	public Dictionary<int, StampSelectItem> GetStampSelectItems()
	{
		var map = new Dictionary<int, StampSelectItem>();
		foreach (var item in GetStampSelectItemsList()) {
			if (item.Stamp != null && !map.ContainsKey(item.Stamp.Id)) {
				map.Add(item.Stamp.Id, item);
			}
		}
		return map;
	}

	public void Toggle()
	{
		gameObject.SetActive(!gameObject.activeSelf);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
