using System.Collections.Generic;
using System.Linq;
using Promises;
using UnityEngine;

/// <summary>
/// おこづかい受け取りポップアップ
/// 受け取ったアイテムを並べ、OKで閉じる
/// </summary>
public class PoolBonusPopup : MonoBehaviour
{
	private static PoolBonusPopup instance;

	private Deferred deferred;

	public static PoolBonusPopup Instance
	{
		get {
			if (instance == null) {
				instance = GameObject.Find("L5").transform.Find("PoolBonusPopUp").gameObject.AddMissingComponent<PoolBonusPopup>();
			}
			return instance;
		}
	}

	/// <summary>
	/// 開く。OKで閉じると解決する
	/// </summary>
	public Promise Open(List<Item> items)
	{
		deferred = new Deferred();

		var popupTransform = transform.Find("PopUp");
		popupTransform.Find("Title").GetComponent<UILabel>().text = "おこづかい";
		popupTransform.Find("Message").GetComponent<UILabel>().text =
			string.Join("\n", items.Select(item => string.Format("{0}×{1}", item.Name, item.Count)).ToArray()) + "\nを受け取りました";

		var icon = popupTransform.Find("ItemIcon").GetComponent<UI2DSprite>();
		icon.sprite2D = items.Count > 0 ? Item.FindSprite(items[0].ItemType, items[0].Id, items[0].Params) : null;

		popupTransform.Find("OKButton").GetComponent<UIButton>().SetOnClick(OnOKClick);
		gameObject.SetActive(true);
		return deferred;
	}

	public void OnOKClick()
	{
		gameObject.SetActive(false);
		var current = deferred;
		deferred = null;
		if (current != null) {
			current.Resolve();
		}
	}
}
