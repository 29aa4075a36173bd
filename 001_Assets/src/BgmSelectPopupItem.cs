/*
 * Shows a background-music item's name in a selection list entry.
 */
using UnityEngine;

public class BgmSelectPopupItem : SelectListPopupItem
{
	[SerializeField]
	private UILabel nameLabel;

	public void Prepare(BgMusicItem bgMusicItem)
	{
		this.nameLabel.text = bgMusicItem.Name;
	}
}
