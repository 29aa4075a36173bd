using UniRx;
using UnityEngine;

/// <summary>
/// ユニットを長押しした時のステータス表示.
/// </summary>
public class StatusPopupManager : BattleMonoBehaviour
{
	[SerializeField]
	StatusModalModel statusModal;

	bool isLocked;

	public bool IsShowing
	{
		get { return statusModal != null && statusModal.gameObject.activeSelf; }
	}

	public void Prepare()
	{
		HideStatus();
		UILayer.FieldTapListener.OnLongTapCharacter()
			.Where(actor => !isLocked && actor.Unit.IsPlayerSide)
			.Subscribe(actor => ShowStatus(actor))
			.AddTo(this);
		UILayer.FieldTapListener.OnTapField()
			.Subscribe(_ => HideStatus())
			.AddTo(this);
	}

	public void ShowStatus(UnitActor actor)
	{
		if (statusModal == null) {
			return;
		}
		statusModal.Prepare(actor.Unit);
		statusModal.gameObject.SetActive(true);
	}

	public void HideStatus()
	{
		if (statusModal != null) {
			statusModal.gameObject.SetActive(false);
		}
	}

	public void Lock()
	{
		isLocked = true;
		HideStatus();
	}

	public void Unlock()
	{
		isLocked = false;
	}
}
