/*
 * A list row with a text label and a button. SetOnClick wires the click and adds any missing
 * sound-effect event.
 */
using System;
using UnityEngine;

public class LabelButtonListItem : ScrollViewItem
{
	[SerializeField]
	private UIButton button;

	[SerializeField]
	private UILabel label;

	public void Prepare(string text)
	{
		label.text = text;
	}

	public void SetOnClick(Action onClick)
	{
		button.SetOnClick(onClick);
		button.GetComponent<SoundEffectComponent>().AddMissingEvent();
	}
}
