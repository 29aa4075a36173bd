using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニットのレガリア装備枠の並び
/// 解放済みの枠は装備中のレガリアか空きを出し、未解放の枠は押すと解放を促す
/// </summary>
public class RegaliaSelectParts : MonoBehaviour
{
	private int maxCount;
	private Action<int> onClick;

	private RegaliaSelectButtonParts GetButton(int index)
	{
		return transform.Find(string.Format("Regalia{0}", index + 1)).GetComponent<RegaliaSelectButtonParts>();
	}

	/// <summary>
	/// regaliasは解放済みの枠ごとのレガリア(空きはnull)。onClickがnullなら押せない
	/// </summary>
	public void Prepare(List<Regalia> regalias, int maxCount, Action<int> onClick)
	{
		this.maxCount = maxCount;
		this.onClick = onClick;
		Refresh(regalias);
	}

	/// <summary>
	/// 装備枠を出し直す(解放で枠が増えた時など)
	/// </summary>
	public void Refresh(List<Regalia> regalias)
	{
		maxCount = Mathf.Max(maxCount, regalias.Count);
		for (int i = 0; i < Unit.MAX_REGALIA_COUNT; i++) {
			var button = GetButton(i);
			if (i < maxCount) {
				button.Prepare(i, i < regalias.Count ? regalias[i] : null);
			} else {
				button.PrepareLocked(i);
			}
			button.SetOnClick(onClick);
		}
	}
}
