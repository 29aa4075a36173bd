/*
 * Shows a popup that offers to use an item, use a lunastone, or cancel. Show loads the prefab,
 * stores both callbacks and opens it, while PrepareOnce wires the three buttons under the "PopUp"
 * child. A use button runs its callback if one is set and then closes the popup, and closing
 * clears both callbacks.
 */
using System;
using UnityEngine;
using UniRx;

public class APConfirmationMessagePopUp : PopupComponent
{
	protected Action onUseItemClick;

	protected Action onUseLunaStoneClick;

	protected override void PrepareOnce()
	{
		Transform transform = base.transform.Find("PopUp");
		transform.Find("Item").GetComponent<UIButton>().OnClickAsObservable()
			.Subscribe(_ =>
			{
				this.OnUseItemClick();
			});
		transform.Find("Lunastone").GetComponent<UIButton>().OnClickAsObservable()
			.Subscribe(_ =>
			{
				this.OnUseLunaStoneClick();
			});
		transform.Find("Cancel").GetComponent<UIButton>().OnClickAsObservable()
			.Subscribe(_ =>
			{
				Close();
			});
		// Clearing on close drops both callbacks, whichever button dismissed the popup.
		base.OnCloseAsObservable().Subscribe(_ =>
			{
				onUseItemClick = null;
				onUseLunaStoneClick = null;
			});
	}

	protected void OnUseItemClick()
	{
		if (onUseItemClick != null)
		{
			onUseItemClick();
		}
		Close();
	}

	protected void OnUseLunaStoneClick()
	{
		if (onUseLunaStoneClick != null)
		{
			onUseLunaStoneClick();
		}
		Close();
	}

	/// <summary>
	/// Either callback may be null, and the matching button then only closes the popup.
	/// </summary>
	public static void Show(Action onUseItemClick, Action onUseLunaStoneClick)
	{
		APConfirmationMessagePopUp aPConfirmationMessagePopUp = PreparePopupPrefab<APConfirmationMessagePopUp>("Quest/Prefabs", "APConfirmationMessagePopUp", null);
		aPConfirmationMessagePopUp.onUseItemClick = onUseItemClick;
		aPConfirmationMessagePopUp.onUseLunaStoneClick = onUseLunaStoneClick;
		aPConfirmationMessagePopUp.Open();
	}
}
