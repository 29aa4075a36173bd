/*
 * A fixed slot in the sphere bar. SphereIconList hands it an icon with SetIcon or empties it with
 * SetBlank. It moves the icon to its own transform and enables its button only for a Ready sphere
 * owned by the local player. Clicks are forwarded to the turn overlay with the slot's sphere.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
[RequireComponent(typeof(BoxCollider))]
public class SphereIconAnchor : BattleMonoBehaviour
{
	[SerializeField] int positionIndex;
	[SerializeField] UIButton button;

	SphereIcon sphereIcon;

	void Reset()
	{
		// Editor reset: the slot index defaults to sibling order, and the button's onClick is
		// wired to OnClickActivate.
		positionIndex = transform.GetSiblingIndex();
		button = this.GetComponentIfNull(button);

		if (button != null) {
			EventDelegate.Set(button.onClick, OnClickActivate);
		}
	}

	public void SetIcon(SphereIcon sphereIcon)
	{
		this.sphereIcon = sphereIcon;
		this.sphereIcon.SetPosition(positionIndex, transform);
		// Reads the icon's State, so the icon must be updated before this call, as SphereIconList
		// does.
		UpdateState();
	}

	public void SetBlank()
	{
		sphereIcon = null;
		button.isEnabled = false;
	}

	public void OnClickActivate()
	{
		// Blank slots ignore clicks.
		if (sphereIcon == null) return;

		// disabledは効いていないようなので、isLockでガード
		if (SphereManager.IsLock) {
			return;
		}

		UILayer.Footer.TurnOverlay.OnExecuteSphereActivate(sphereIcon.Sphere);
	}

	void UpdateState()
	{
		switch (sphereIcon.State) {
			case SphereIconState.Ready:
				SetReady();
				break;
			default:
				SetLock();
				break;
		}
	}

	void SetLock()
	{
		button.isEnabled = false;
	}

	void SetReady()
	{
		// Readyスフィアはアニメーションでスタックしてくる
		if (sphereIcon.IsControllable) {
			button.isEnabled = true;
		} else {
			button.isEnabled = false;
		}
	}

}
