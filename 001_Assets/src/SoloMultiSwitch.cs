/*
 * A two-position Solo/Multi toggle that slides its knob between fixed local positions and dims the
 * inactive label. Prepare must run before SetPosition, because it looks up the children that
 * SetPosition colors and moves.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Text = UnityEngine.UI.Text;
using UniRx;


public class SoloMultiSwitch : MonoBehaviour
{
	public enum Position
	{
		Solo = 1,
		Multi = 2
	}

	private static readonly Vector3 SOLO_POS = new Vector3(-48.0f, 0.0f, 0.0f);
	private static readonly Vector3 MULTI_POS = new Vector3(48.0f, 0.0f, 0.0f);
	private static readonly Color NORMAL = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private static readonly Color DISABLED = new Color(0.4f, 0.4f, 0.4f, 1.0f);

	private Transform switchButtonTransform;
	private UIButton switchButton;
	private UILabel soloLabel;
	private UILabel multiLabel;
	public Position Status { get; private set; }
	public bool IsMoving { get; private set; }

	public void Prepare()
	{
		switchButtonTransform = transform.Find("SwitchButton");
		switchButton = switchButtonTransform.GetComponent<UIButton>();
		soloLabel = transform.Find("Solo").GetComponent<UILabel>();
		multiLabel = transform.Find("Multi").GetComponent<UILabel>();

		switchButton.SetOnClick(() =>
		{
			// Before any SetPosition call, Status is 0, which is not Solo, so the first click
			// moves the knob to Solo.
			if (Status == Position.Solo)
			{
				SetPosition(Position.Multi);
			}
			else
			{
				SetPosition(Position.Solo);
			}
		});
	}

	public void SetPosition(Position position, bool isForce = false)
	{
		// Requests made during an animation are dropped unless forced, and a forced call jumps
		// straight to the target.
		if (IsMoving && !isForce) return;
		Vector3 pos = Vector3.zero;
		if (position == Position.Solo)
		{
			pos = SOLO_POS;
			soloLabel.color = NORMAL;
			multiLabel.color = DISABLED;
		}
		else
		{
			pos = MULTI_POS;
			soloLabel.color = DISABLED;
			multiLabel.color = NORMAL;
		}

		if (isForce)
		{
			switchButtonTransform.localPosition = pos;
		}
		else
		{
			Tween(pos);
		}

		// Status changes at once, before the slide finishes.
		Status = position;
	}

	public void Tween(Vector3 to)
	{
		if (IsMoving) return;
		var args = iTween.Hash("time", 0.3f, "easetype", "easeOutSine", "position", to, "islocal", true);
		IsMoving = true;
		// IsMoving is cleared only when the move stream completes, about 0.3 seconds later.
		switchButtonTransform.gameObject.MoveTo(args).Subscribe(_ => {}, () => IsMoving = false);
	}
}
