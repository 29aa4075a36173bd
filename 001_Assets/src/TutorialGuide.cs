/*
 * Tap guide overlay that is moved onto a target transform, turns its arrow and reports taps. Show
 * binds the target and caches its UIButton. OnTap passes a tap on when it hits the target's 2D
 * collider, or else its 3D collider, or when the target has neither. Hide clears the bindings and
 * deactivates the object.
 */
using System;
using UnityEngine;
using UniRx;
using UniLinq;

public class TutorialGuide : MonoBehaviour
{
	[SerializeField]
	Transform guideTransform;

	[SerializeField]
	UISprite arrowSprite;

	public Transform bindTransform;
	public UIButton button;

	/// <summary>
	/// A single subject lives as long as the component, so every ShowAsObservable caller gets the
	/// same stream, including taps made after later Show calls.
	/// </summary>
	private Subject<TutorialGuide> onClickSubject = new Subject<TutorialGuide>();

	public void Show(Transform bindTransform, float arrowAngle)
	{
		this.bindTransform = bindTransform;
		// This is null when the target has no UIButton, and NotifyOnClick then does nothing.
		button = bindTransform.GetComponent<UIButton>();
		guideTransform.position = bindTransform.position;
		arrowSprite.transform.localEulerAngles = new Vector3(0,0,arrowAngle);
	}

	public IObservable<TutorialGuide> ShowAsObservable(Transform bindTransform)
	{
		return ShowAsObservable(bindTransform, 0.0f);
	}

	public IObservable<TutorialGuide> ShowAsObservable(Transform bindTransform, float arrowAngle)
	{
		Show(bindTransform, arrowAngle);

		return onClickSubject.AsObservable();
	}

	public void Hide()
	{
		button = null;
		bindTransform = null;

		gameObject.SetActive(false);
	}

	public void HideAndNotifyOnClick()
	{
		NotifyOnClick();

		Hide();
	}

	public void NotifyOnClick()
	{
		if (button != null)
		{
			EventDelegate.Execute(button.onClick);
		}
	}

	public void OnTap()
	{
		// bindTransform must be set, so OnTap must come after Show and before Hide.
		Collider2D collider2D = bindTransform.GetComponent<Collider2D>();
		if(collider2D != null)
		{
			PlayTapSound();
			RaycastToButtonCollider(collider2D);
			return;
		}

		Collider collider = bindTransform.GetComponent<Collider>();
		if(collider != null)
		{
			PlayTapSound();
			RaycastToButtonCollider(collider);
			return;
		}

		// A target with no collider counts every tap as a hit.
		onClickSubject.OnNext(this);
	}

	private void PlayTapSound()
	{
		// The sound plays only while the MyPage scene is loaded.
		if (UnityEngine.SceneManagement.SceneManager.GetSceneByName("MyPage").isLoaded)
		{
			SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
		}
	}

	private void RaycastToButtonCollider(Collider2D collider2D)
	{
		if(collider2D.OverlapPoint(UICamera.lastWorldPosition))
		{
			onClickSubject.OnNext(this);
		}
	}

	private void RaycastToButtonCollider(Collider collider)
	{
		RaycastHit hit;
		// Counts the tap only if the current UI ray meets the collider within 100 units.
		if (collider.Raycast(UICamera.currentRay, out hit, 100.0f))
		{
			onClickSubject.OnNext(this);
		}
	}
}
