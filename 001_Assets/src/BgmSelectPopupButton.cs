/*
 * Popup button that picks a home or battle BGM. The list is filtered by type and sorted by
 * `SortOrder`. Selecting an item previews it by playing it. OK saves a home choice and plays it,
 * and Cancel plays the previous value again. For battle, both OK and Cancel return to
 * `PageBgm.MyPage` music.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UniRx;

[RequireComponent(typeof(UIButton))]
public class BgmSelectPopupButton : SelectListPopupButtonBase<BgMusicItem>
{
	public enum BgmType
	{
		Home,
		Battle
	}

	private BgmType bgmType;

	public void SetValues(List<BgMusicItem> values, int id, BgmType type)
	{
		bgmType = type;
		List<BgMusicItem> bgmItems;
		if (type == BgmType.Battle) {
			bgmItems = values.Where(item => item.IsBattle == true).OrderBy(item => item.SortOrder).ToList();
		} else {
			bgmItems = values.Where(item => item.IsHome == true).OrderBy(item => item.SortOrder).ToList();
		}
		// The current value is looked up in the full list, so it may be an item that the filtered
		// list does not contain.
		var value = values.Find(x => x.Id == id);
		SetValues(bgmItems, value);

		// When home BGM is locked, the label shows the special track name and a click only shows a
		// message instead of the popup.
		if (bgmType == BgmType.Home && PageBgm.MyPageBgmUnchangeable()) {
			label.text = PageBgm.GetMepageSpecialBgmName();
			button.SetOnClick(ShowCantSettingSorry);
		}
	}

	protected override void Show()
	{
		base.Show();
		var cautionLabel = currentPopup.transform.Find("Tween/ExculudeLimited/CautionLabel").GetComponent<UILabel>();
		if (bgmType == BgmType.Home) {
			cautionLabel.text = "※イベント開催期間など反映されない場合があります";
		} else {
			cautionLabel.text = "※イベントクエストなど反映されない場合があります";
		}
	}

	private void ShowCantSettingSorry()
	{
		Popup.Instance.Message("現在、BGMは変更できません。");
	}

	private void PlayBgm(string assetName)
	{
		Page.ResumeBGM(assetName);
	}

	protected override void OnPrepareItem(int index, SelectListPopupItem itemBase)
	{
		var item = itemBase as BgmSelectPopupItem;
		item.Prepare (values[index]);
	}

	protected override void OnUpdateLabel()
	{
		label.text = currentValue.Name;
	}

	protected override void OnClickOk()
	{
		if (bgmType == BgmType.Home) {
			SingletonMonoBehaviour<UserService>.Instance.ReplaceConfigurationHomeBgmAssetName(selectedValue.Id);
			PlayBgm(selectedValue.AssetName);
		} else if (bgmType == BgmType.Battle) {
			PlayBgm(PageBgm.MyPage);
		}
		base.OnClickOk();
	}

	/// <summary>
	/// Cancel restores `currentValue`, because `OnSelectItem` has already been playing each
	/// previewed item.
	/// </summary>
	protected override void OnClickCancel()
	{
		if (bgmType == BgmType.Home) {
			PlayBgm(currentValue.AssetName);
		} else if (bgmType == BgmType.Battle) {
			PlayBgm(PageBgm.MyPage);
		}
		base.OnClickCancel();
	}

	protected override void OnSelectItem(int selectIndex)
	{
		PlayBgm(values[selectIndex].AssetName);
		base.OnSelectItem(selectIndex);
	}
}
