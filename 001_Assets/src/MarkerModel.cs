using UniRx;
using UnityEngine;

/// <summary>
/// プレイヤーごとの攻撃対象の印. 対象のユニットに重ねて出す.
/// </summary>
public class MarkerModel : MonoBehaviour
{
	[SerializeField]
	UILabel playerNumberLabel;

	BattleTarget.PlayerTarget playerTarget;
	bool isVisible;

	public void Prepare(BattleTarget target, BattleTarget.PlayerTarget playerTarget)
	{
		this.playerTarget = playerTarget;
		if (playerNumberLabel != null) {
			playerNumberLabel.text = playerTarget.Player.PlayerNumber > 0 ? string.Format("{0}P", playerTarget.Player.PlayerNumber) : string.Empty;
		}
		target.OnTargetChangedAsObservable()
			.Where(changed => changed == playerTarget)
			.Subscribe(_ => UpdateMarker())
			.AddTo(this);
		SetVisible(false);
	}

	public void SetVisible(bool isVisible)
	{
		this.isVisible = isVisible;
		UpdateMarker();
	}

	void LateUpdate()
	{
		if (isVisible && playerTarget != null && playerTarget.targetUnit != null) {
			transform.position = playerTarget.targetUnit.CharacterModel.CenterPosition;
		}
	}

	void UpdateMarker()
	{
		bool hasTarget = playerTarget != null && playerTarget.targetUnit != null && playerTarget.targetUnit.Unit.IsLive;
		gameObject.SetActive(isVisible && hasTarget);
		if (hasTarget) {
			transform.position = playerTarget.targetUnit.CharacterModel.CenterPosition;
		}
	}
}
