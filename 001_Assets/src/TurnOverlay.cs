using UniRx;
using UnityEngine;

/// <summary>
/// 手番の味方ユニットに出す行動ボタン(攻撃・スキル・待機).
/// 押されると今の手番のタスクに伝える.
/// </summary>
public class TurnOverlay : BattleMonoBehaviour
{
	/// <summary>
	/// 待機ボタン(再使用までのゲージ付き).
	/// </summary>
	public class WaitButtonParts : MonoBehaviour
	{
		public UIButton button;
		public UISprite gauge;
	}

	[SerializeField]
	UIButton attackButton;

	[SerializeField]
	UIButton skillButton;

	[SerializeField]
	WaitButtonParts waitButton;

	public UIButton AttackButton { get { return attackButton; } }

	public UIButton SkillButton { get { return skillButton; } }

	public WaitButtonParts WaitButton { get { return waitButton; } }

	PlayerUnitTask CurrentTask
	{
		get { return TurnManager.CurrentAction as PlayerUnitTask; }
	}

	public void Prepare()
	{
		EventDelegate.Add(attackButton.onClick, OnAttackClick);
		EventDelegate.Add(skillButton.onClick, OnSkillClick);
		EventDelegate.Add(waitButton.button.onClick, OnWaitClick);

		TurnManager.OnChangeCurrentTurnAsObservable()
			.Subscribe(_ => UpdateButtons())
			.AddTo(this);
	}

	void OnAttackClick()
	{
		var task = CurrentTask;
		if (task != null) {
			task.ExecuteAttack();
		}
	}

	void OnSkillClick()
	{
		var task = CurrentTask;
		if (task != null) {
			task.ExecuteSkill();
		}
	}

	void OnWaitClick()
	{
		var task = CurrentTask;
		if (task != null) {
			task.ExecuteWait();
		}
	}

	public void OnChangeAuto(bool isAuto)
	{
		var task = CurrentTask;
		if (task != null) {
			task.OnChangeAuto(isAuto);
		}
		UpdateButtons();
	}

	public void OnExecuteSphereActivate(Sphere sphere)
	{
		var task = CurrentTask;
		if (task != null) {
			task.ExecuteSphereActivate(sphere);
		}
	}

	/// <summary>
	/// スキルが使える時だけスキルボタンを押せるようにする.
	/// </summary>
	public void PrepareSkillButton(BattleUnit unit)
	{
		skillButton.isEnabled = unit != null && unit.CanExecuteSkill && !Battle.Timer.IsAuto;
	}

	public void SetVisible(bool isVisible)
	{
		gameObject.SetActive(isVisible);
		if (isVisible) {
			UpdateButtons();
		}
	}

	void UpdateButtons()
	{
		var task = CurrentTask;
		bool isManual = task != null && task.SourceUnit.IsControllable && !Battle.Timer.IsAuto;
		attackButton.isEnabled = isManual;
		waitButton.button.isEnabled = isManual && !task.IsChainReady && task.SourceUnit.Unit.IsWaitActionReady;
		PrepareSkillButton(isManual ? task.SourceUnit.Unit : null);
		if (waitButton.gauge != null) {
			waitButton.gauge.fillAmount = task != null ? task.SourceUnit.Unit.WaitActionReloadProgress : 1f;
		}
	}
}
