/*
 * Back and next buttons for a paged list. Prepare enables each button from the page position, and
 * the click observables are exposed for the list to subscribe to.
 */
using System;
using UniRx;
using UnityEngine;

public class PaginationItem : MonoBehaviour
{
	[SerializeField]
	private UILabel backLabel;

	[SerializeField]
	private UIButton backButton;

	[SerializeField]
	private UILabel nextLabel;

	[SerializeField]
	private UIButton nextButton;

	private void OnValidate()
	{
		// In the editor, unset references are filled from the Back and Next children and their
		// labels.
		backLabel = (backLabel ?? base.transform.FindComponent<UILabel>("Back/Label"));
		nextLabel = (nextLabel ?? base.transform.FindComponent<UILabel>("Next/Label"));
		backButton = (backButton ?? base.transform.FindComponent<UIButton>("Back"));
		nextButton = (nextButton ?? base.transform.FindComponent<UIButton>("Next"));
	}

	public void Prepare(int startIndex, bool isLastPage)
	{
		// Back is disabled on the first page, when startIndex is 0 or below.
		if (startIndex <= 0)
		{
			backButton.isEnabled = false;
		}
		else
		{
			backButton.isEnabled = true;
		}
		if (isLastPage)
		{
			nextButton.isEnabled = false;
		}
		else
		{
			nextButton.isEnabled = true;
		}
	}

	public void DisableButtons()
	{
		backButton.isEnabled = false;
		nextButton.isEnabled = false;
	}

	public IObservable<UniRx.Unit> OnClickBackAsObservable()
	{
		return backButton.OnClickAsObservable();
	}

	public IObservable<UniRx.Unit> OnClickNextAsObservable()
	{
		return nextButton.OnClickAsObservable();
	}
}
