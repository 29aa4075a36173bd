using System;
using UnityEngine;

/// <summary>
/// レガリアの装備枠一つ(装備中のレガリア・空き・未解放)
/// </summary>
public class RegaliaSelectButtonParts : MonoBehaviour
{
	[SerializeField] RegaliaIconPart iconPart;
	[SerializeField] UILabel titleLabel;
	[SerializeField] GameObject emptyObject;
	[SerializeField] GameObject lockObject;

	private int index;
	private Action<int> onClick;

	/// <summary>
	/// index番目の枠にレガリアを出す(nullなら空き)
	/// </summary>
	public void Prepare(int index, Regalia regalia)
	{
		this.index = index;
		lockObject.SetActive(false);
		var isEmpty = regalia == null;
		emptyObject.SetActive(isEmpty);
		iconPart.gameObject.SetActive(!isEmpty);
		if (isEmpty) {
			titleLabel.text = "未装備";
		} else {
			iconPart.Prepare(regalia);
			titleLabel.text = regalia.TitleLabel();
		}
	}

	/// <summary>
	/// 未解放の枠にする
	/// </summary>
	public void PrepareLocked(int index)
	{
		this.index = index;
		lockObject.SetActive(true);
		emptyObject.SetActive(false);
		iconPart.gameObject.SetActive(false);
		titleLabel.text = "未解放";
	}

	/// <summary>
	/// 押されると枠の番号を渡す(nullなら押せない)
	/// </summary>
	public void SetOnClick(Action<int> onClick)
	{
		this.onClick = onClick;
		var button = GetComponent<UIButton>();
		button.isEnabled = onClick != null;
		button.SetOnClick(() => {
			if (this.onClick != null) {
				this.onClick(index);
			}
		});
	}
}
