using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// 福袋の中身(報酬一覧)ポップアップ
/// 福袋アイテムごとのタブで、その報酬を並べる
/// </summary>
public class FukubukuroDetailPopup : PopupComponent {
	[SerializeField]
	protected UILabel titleLabel;
	[SerializeField]
	protected UIGrid tabGrid;
	[SerializeField]
	protected UITable rewardTable;
	[SerializeField]
	protected UIScrollView scrollView;
	[SerializeField]
	protected UIButton closeButton;

	private Fukubukuro Fukubukuro { get; set; }

	private List<FukubukuroItem> items = new List<FukubukuroItem>();

	public void Open(Fukubukuro fukubukuro)
	{
		Fukubukuro = fukubukuro;
		Open();
	}

	protected override void PrepareOnce()
	{
		base.PrepareOnce();

		closeButton.SetOnClick(OnClose);
		SetBackKey(OnClose);

		OnPrepareAsObservable().Subscribe(_ => {
			titleLabel.text = Fukubukuro.Name;
			PrepareTabs();
			ShowRewards(0);
		});
		OnCloseAsObservable().Subscribe(_ => {
			NGUITools.Destroy(gameObject);
		});
	}

	private void PrepareTabs()
	{
		items = Fukubukuro.ItemsMap.OrderBy(pair => pair.Key).Select(pair => pair.Value).ToList();

		ClearChildren(tabGrid.transform);
		var tabPrefab = Resources.Load<GameObject>("Fukubukuro/FukubukuroDetailTab");
		for (int i = 0; i < items.Count; i++) {
			var index = i;
			var tab = NGUITools.AddChild(tabGrid.gameObject, tabPrefab);
			tab.name = i.ToString();
			tab.transform.Find("Label").GetComponent<UILabel>().text = items[i].TabName;
			tab.GetComponent<UIButton>().SetOnClick(() => ShowRewards(index));
		}
		tabGrid.Reposition();
	}

	/// <summary>
	/// index番目の福袋アイテムの報酬を並べる
	/// </summary>
	public void ShowRewards(int index)
	{
		ClearChildren(rewardTable.transform);
		if (index < 0 || index >= items.Count) {
			return;
		}

		foreach (var reward in items[index].Rewards.OrderBy(reward => reward.DisplayOrder)) {
			var row = NGUITools.AddChild(rewardTable.gameObject, reward.RowPrefab);
			row.transform.Find("Icon").GetComponent<UI2DSprite>().LazyLoad(reward.SpritePath);
			row.transform.Find("Name").GetComponent<UILabel>().text = reward.IsUnit ? reward.UnitMaster.Name : reward.ItemMaster.Name;
			row.transform.Find("Count").GetComponent<UILabel>().text = string.Format("×{0}", reward.Count);
			var caution = row.transform.Find("Caution").GetComponent<UILabel>();
			caution.gameObject.SetActive(reward.HasCaution);
			caution.text = reward.Caution;
		}

		rewardTable.Reposition();
		scrollView.ResetPosition();
	}

	public void OnClose()
	{
		Close();
	}

	private static void ClearChildren(Transform parent)
	{
		foreach (Transform child in parent.Cast<Transform>().ToList()) {
			NGUITools.Destroy(child.gameObject);
		}
	}
}
