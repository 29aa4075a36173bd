using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Promises;
using UniRx;
using UnityEngine;

/// <summary>
/// 戦場に出ているユニット1体.
/// 行動の組み立て(マスター側)と、攻撃・スキル・被ダメージ・死亡の演出を受け持つ.
/// </summary>
public class UnitActor : BattleMonoBehaviour
{
	static readonly float DEATH_FADE_SECONDS = 0.5f;
	static readonly float CLOSE_DISTANCE = 60f;

	public readonly Subject<UnitTurnActionCommand> onActionEnter = new Subject<UnitTurnActionCommand>();
	public readonly Subject<UnitTurnActionCommand> onActionExit = new Subject<UnitTurnActionCommand>();

	CharacterModel characterModel;
	UnitMarker marker;
	Vector3 homeLocalPosition;

	public BattleUnit Unit { get; private set; }

	/// <summary>パーティ内の並び(1から).</summary>
	public int Index { get; private set; }

	public int UniqueId { get { return Unit.UniqueId; } }

	public int ComboCount { get; set; }

	public bool IsFadeOut { get; private set; }

	public bool IsControllable { get { return Unit.IsControllable; } }

	public CharacterModel CharacterModel
	{
		get { return characterModel ?? (characterModel = gameObject.AddMissingComponent<CharacterModel>()); }
	}

	public CharacterAnimation Animation { get { return CharacterModel.Animation; } }

	public UnitMarker Marker
	{
		get { return marker ?? (marker = gameObject.AddMissingComponent<UnitMarker>()); }
	}

	public AilmentHelper Ailment { get { return Unit.Ailment; } }

	public ActionTask TurnAction { get { return GetComponent<ActionTask>(); } }

	//----------------------------------------------------
	// 準備.

	protected void PrepareCore(BattleUnit unit, int index)
	{
		Unit = unit;
		Index = index;
		homeLocalPosition = transform.localPosition;
		Marker.Prepare(this);
		OnPrepare();
	}

	public virtual void OnPrepare()
	{
	}

	/// <summary>
	/// 今のHPと状態を見た目にすぐ反映する.
	/// </summary>
	public void UpdateUnitStateImmediate()
	{
		Unit.RefreshClientHp();
		if (Unit.IsDead || Unit.CurrentHp <= 0) {
			Unit.ChangeStateForce(global::Unit.State.Death);
			gameObject.SetActive(false);
			return;
		}
		Animation.Idle();
	}

	//----------------------------------------------------
	// 行動の組み立て(マスタークライアント).

	/// <summary>
	/// 通常攻撃のダメージを計算したコマンドを作る.
	/// </summary>
	public AttackActionCommand PrepareAttackRPC(Turn turn, UnitActor targetActor, bool isChain)
	{
		var command = AttackActionCommand.Create(turn, targetActor.Unit, isChain);
		var comboStore = Battle.ComboStore;

		Unit.RegisterSnapshot(command.Snapshot);
		comboStore.RegisterSnapshot(command.Snapshot);
		comboStore.IncrementChain(Unit, isChain);

		var targetUnit = targetActor.Unit;
		for (int i = 0; i < Unit.AttackParamList.Count; i++) {
			while (command.DamageFrameList.Count <= i) {
				command.AddDamageFrame();
			}
			var args = new DamageArgs(comboStore, isChain);
			BattleUtil.ComputeNormalAttackDamage(command, targetUnit, i, ref args);
			comboStore.IncrementCombo(args.hitCount);
		}

		Unit.computeData.IncreaseSp(BattleUtil.ComputeNormalAttackSkillChargeValue(Unit, comboStore.ChainCount));
		GainDamageSp(command);

		Battle.MeasurementStore.DoAttack(Unit);
		Ailment.CreatePostDamage(command);
		TurnManager.Instance.MoveNextTurn(command);
		Battle.UnitStore.ApplyComputedAilments(command);
		return command;
	}

	/// <summary>
	/// スキルのダメージを計算したコマンドを作る.
	/// </summary>
	public SkillActionCommand ComputeSkill(Turn turn, UnitActor targetActor, bool isChain)
	{
		var command = SkillActionCommand.Create(turn, targetActor, isChain);
		Battle.MeasurementStore.DoSkill(Unit, true);
		Ailment.CreatePostDamage(command);
		TurnManager.Instance.MoveNextTurn(command);
		Battle.UnitStore.ApplyComputedAilments(command);
		return command;
	}

	/// <summary>
	/// 攻撃を受けた回数だけ相手のスキルゲージを溜める.
	/// </summary>
	static void GainDamageSp(TurnActionCommand command)
	{
		foreach (var actor in command.GetTargetUnits()) {
			var target = actor.Unit;
			var hitCount = target.computeData.damageHitCount;
			if (hitCount > 0) {
				target.computeData.IncreaseSp(BattleMonsterUnit.GetDamageSpChargeValue(hitCount));
			}
		}
	}

	//----------------------------------------------------
	// 行動の演出.

	public void ExecuteCommand(UnitTurnActionCommand command)
	{
		if (!Unit.IsDead) {
			Unit.SetSkipAction();
		}
		command.OnEnterAction();
		command.OnExecute();
	}

	public void ExecuteAttackRPC(UnitActor targetActor, AttackActionCommand command)
	{
		StartCoroutine(ExecuteActionCoroutine(command, CharacterAnimation.MotionName.Attack, false));
	}

	public void ExecuteSkillRPC(SkillActionCommand command)
	{
		StartCoroutine(ExecuteActionCoroutine(command, CharacterAnimation.MotionName.Skill, true));
	}

	public virtual void OnExecuteEnemyAction(EnemyActionCommand command)
	{
		command.ExecutePostDamages();
		command.Exit();
	}

	IEnumerator ExecuteActionCoroutine(PlayerTurnActionCommand command, string motionName, bool isSkill)
	{
		Unit.Status = global::Unit.State.Doing;
		onActionEnter.OnNext(command);
		ComboManager.Instance.SendMessage("ActivateChain", command.TurnId);

		var targetActors = command.GetTargetUnits().Where(actor => actor != null).ToList();
		if (isSkill) {
			UILayer.Header.SkillNameLabel.Show(Unit.ActiveSkill.SkillName);
			UnitManager.FadeOutUnitsWhenSkillCutIn(this, targetActors);
		}

		yield return ComeClose(command.ActionRange, command.ActionReach, command.ActionList[0]).ToCoroutine();

		ComboCount = 0;
		var frames = command.DamageFrameList;
		var frameData = CharacterAnimation.FrameData.ForHits(frames.Count);
		yield return Animation.PlayOnetime(motionName, frameData, _ => {
			if (ComboCount < frames.Count) {
				ExecuteDamageFrame(frames[ComboCount]);
				ComboCount++;
			}
		}).ToCoroutine();

		while (ComboCount < frames.Count) {
			ExecuteDamageFrame(frames[ComboCount]);
			ComboCount++;
		}

		yield return ComeBack(command.ActionRange).ToCoroutine();

		if (isSkill) {
			UILayer.Header.SkillNameLabel.Hide();
			UnitManager.FadeInUnitsWhenSkillCutIn();
		}

		command.ExecutePostDamages();
		ComboCount = 0;
		command.Exit();
		onActionExit.OnNext(command);
	}

	static void ExecuteDamageFrame(DamageFrame frame)
	{
		foreach (var damage in frame.damageList) {
			damage.Execute();
		}
	}

	/// <summary>
	/// 近接攻撃なら相手の前まで移動する.
	/// </summary>
	public Promise ComeClose(UnitRange range, int reach, DamageAction action)
	{
		var deferred = new Deferred();
		var target = action.GetTargetUnits().FirstOrDefault(actor => actor != null && actor != this);
		if (range != UnitRange.Near || target == null) {
			return deferred.Resolve();
		}

		Animation.Run();
		var side = Unit.IsPlayerSide ? -1f : 1f;
		var destination = target.transform.position + new Vector3(side * (CLOSE_DISTANCE + reach), 0f, 0f);
		StartCoroutine(MoveCoroutine(destination, CharacterAnimation.MOVE_DURATION, deferred));
		return deferred;
	}

	/// <summary>
	/// 元の位置に戻る.
	/// </summary>
	public Promise ComeBack(UnitRange range)
	{
		var deferred = new Deferred();
		if (range != UnitRange.Near || transform.localPosition == homeLocalPosition) {
			Animation.Idle();
			return deferred.Resolve();
		}

		Animation.Run();
		var destination = transform.parent != null ? transform.parent.TransformPoint(homeLocalPosition) : homeLocalPosition;
		StartCoroutine(MoveCoroutine(destination, CharacterAnimation.MOVE_DURATION, deferred));
		return deferred.Done(() => Animation.Idle());
	}

	IEnumerator MoveCoroutine(Vector3 destination, float duration, Deferred deferred)
	{
		var from = transform.position;
		float elapsed = 0f;
		while (elapsed < duration) {
			elapsed += Time.deltaTime;
			transform.position = Vector3.Lerp(from, destination, Mathf.Clamp01(elapsed / duration));
			yield return null;
		}
		transform.position = destination;
		deferred.Resolve();
	}

	/// <summary>
	/// 行動の終わり.
	/// </summary>
	public void OnExitCommand()
	{
		if (!Unit.IsDead && Unit.CurrentHp > 0) {
			if (Unit.IsDoing) {
				Unit.Status = global::Unit.State.Idle;
			}
			Animation.Idle();
		}
		MoveFrontLayer();
	}

	//----------------------------------------------------
	// ダメージ・死亡.

	public void ExecuteDamage(Damage damage, GuardResult result)
	{
		if (damage.Amount > 0) {
			Unit.DamageHpInClient(damage);
		} else if (damage.Amount < 0) {
			Unit.HealHpInClient(damage);
		}

		if (damage.HasDamageNumber) {
			var numbers = DamageAnimationModel.Spawn(GameLayer.EffectRootTransform, CharacterModel.CenterPosition);
			if (numbers != null) {
				numbers.Prepare(damage);
			}
		}

		if (damage.EffectType != EffectType.None) {
			BattleEffectManager.Instance.ShowEffect(damage.EffectType, CharacterModel);
		}

		if (damage.IsDamageMotion && damage.Amount > 0 && !Unit.IsDoing) {
			Animation.Damage().Done(() => {
				if (!Unit.IsDead) {
					Animation.Idle();
				}
			});
		}

		if (Unit.GaugeHp <= 0 && Unit.CurrentHp <= 0 && Unit.CanDestroy && !Unit.IsDead) {
			Unit.ChangeStateForce(global::Unit.State.WaitDeath);
			HeadQuarter.DestroyUnit(Unit);
		}
	}

	/// <summary>
	/// 死亡演出. 終わるとユニットを消す.
	/// </summary>
	public void Death()
	{
		if (Unit.Status == global::Unit.State.Death) {
			return;
		}
		Unit.ChangeStateForce(global::Unit.State.WaitDeath);
		Marker.HideAll(true);
		TakeDrops();
		if (!isActiveAndEnabled) {
			OnDeathFinished();
			return;
		}
		Animation.Death().Done(() => StartCoroutine(DeathFadeCoroutine()));
	}

	/// <summary>
	/// 倒した敵のドロップを宝箱に入れる.
	/// </summary>
	void TakeDrops()
	{
		if (Unit.IsPlayerSide || Unit.DropItem == null) {
			return;
		}
		Unit.DropItem.DropItems.ForEach(Battle.TakingBox.Add);
		UILayer.Header.CoinCounter.Set(Battle.TakingBox.CoinCount);
		UILayer.Header.BoxCounter.Set(Battle.TakingBox.DropItems.Count);
		UILayer.Header.UnitCounter.Set(Battle.TakingBox.ArtEggs.Count);
	}

	IEnumerator DeathFadeCoroutine()
	{
		float elapsed = 0f;
		while (elapsed < DEATH_FADE_SECONDS) {
			elapsed += Time.deltaTime;
			Animation.SetOverlayColor(new Color(0f, 0f, 0f, Mathf.Clamp01(elapsed / DEATH_FADE_SECONDS)));
			yield return null;
		}
		OnDeathFinished();
	}

	void OnDeathFinished()
	{
		Unit.ChangeStateForce(global::Unit.State.Death);
		if (Unit.IsPlayerSide) {
			Battle.MeasurementStore.SetDeadCount(Unit);
		}
		gameObject.SetActive(false);
	}

	//----------------------------------------------------
	// スキル演出中の暗転と表示レイヤー.

	public void OnFadeOut(bool isActive)
	{
		IsFadeOut = !isActive;
		if (IsFadeOut) {
			Animation.SetOverlayColor(new Color(0f, 0f, 0f, 0.5f));
		} else {
			Animation.ClearOverlayColor();
		}
	}

	public void OnFadeIn()
	{
		IsFadeOut = false;
		Animation.ClearOverlayColor();
	}

	public void MoveFrontLayer()
	{
		SetLayer("FrontUnits");
	}

	public void MoveBackLayer()
	{
		SetLayer("BackUnits");
	}

	void SetLayer(string layerName)
	{
		int layer = LayerMask.NameToLayer(layerName);
		if (layer < 0) {
			return;
		}
		foreach (var child in GetComponentsInChildren<Transform>(true)) {
			child.gameObject.layer = layer;
		}
	}
}

/// <summary>
/// 戦場のユニット(型付き).
/// </summary>
public class UnitActorGeneric<TUnit> : UnitActor where TUnit : BattleUnit
{
	public TUnit CastUnit { get { return Unit as TUnit; } }

	public void Prepare(TUnit unit, int index)
	{
		PrepareCore(unit, index);
	}
}

public static class UnitActorExtensions
{
	/// <summary>
	/// 生きているユニットだけ.
	/// </summary>
	public static IEnumerable<UnitActor> LiveUnits(this IEnumerable<UnitActor> source)
	{
		return source.Where(actor => actor != null && actor.Unit != null && actor.Unit.IsLive);
	}
}
