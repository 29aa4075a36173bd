using UnityEngine;

/// <summary>
/// 手番のユニットの足元に出す印.
/// </summary>
public class TurnMarker : MonoBehaviour
{
	UnitActor target;

	public void Show(UnitActor actor)
	{
		target = actor;
		gameObject.SetActive(true);
		UpdatePosition();
	}

	public void Hide()
	{
		target = null;
		gameObject.SetActive(false);
	}

	void LateUpdate()
	{
		UpdatePosition();
	}

	void UpdatePosition()
	{
		if (target == null) {
			return;
		}
		transform.position = target.transform.position;
	}
}
