/*
 * Holds one monster action built from a server motion response. It casts the response's ids to
 * enums and renames two motion ids. When attack rates are given, each param carrying a damage rate
 * is expanded into one entry per rate, so a multi-hit attack becomes a list of per-hit params.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using UniRx;

/// <summary>
/// 敵の行動情報.
/// </summary>
public class EnemyAction {
	/// <summary>
	/// 行動ID.
	/// </summary>
	public int Id { get; private set; }

	/// <summary>
	/// モーションID.
	/// </summary>
	public string MotionId { get; private set; }

	/// <summary>
	/// 行動ターゲット.
	/// </summary>
	public UnitTargetType TargetType { get; private set; }

	/// <summary>
	/// 与ダメージ倍率リスト
	/// </summary>
	public List<float> AttackRates { get; private set; }
	
	/// <summary>
	/// 行動パラメータのリスト。
	/// 攻撃が複数回ある場合は数が変わる。
	/// </summary>
	public List<BattleParamKeyMap> BaseParamList { get; private set; }
	
	/// <summary>
	/// 攻撃の実回数
	/// </summary>
	public int ActionCount { get; private set; }
	
	/// <summary>
	/// 行動到達限界.
	/// </summary>
	public UnitRange ActionRange { get; private set; }

	public int ActionReach { get; private set; }
	
	/// <summary>
	/// 技名
	/// </summary>
	public string Name { get; private set; }

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="response">Response.</param>
	public EnemyAction(API.MonsterMotionResponse response) {
		Id = response.Id;
		Name = response.Name;
		MotionId = CollectMotionId(response.MotionId);
		TargetType = (UnitTargetType) response.TargetId;
		ActionRange = (UnitRange) response.AtkRange;
		ActionReach = response.AtkReach;
		ActionCount = 1;
		if (response.AtkRates != null) {
			// Cast<float> unboxes each element, so this needs the rates stored as boxed floats.
			AttackRates = response.AtkRates.Cast<float>().ToList();
		}
		else {
			AttackRates = null;
		}
		// サーバーで複数攻撃の場合は、与ダメージ倍率の分差し込みは行われているが、
		// バトルでのエネミー攻撃の描画が1回目のダメージ反映の後に次のダメージを表示する仕組みとは相性が悪い、
		// というか反映結果送る前提でサーバーが答えているので一応配列のままにしておき、
		// こちらでも同等のデータをくみ上げておく。
		BaseParamList = new List<BattleParamKeyMap>();
		foreach (var value in response.BaseParamMap) {
			var param = new BattleParamKeyMap((Dictionary<string, object>) value);
			if (response.AtkRates != null && param.ContainsKey(BattleParamKey.DmgRate)) {
				// Each hit's rate is rate times DmgRate, floored at 0. Every hit but the last gets
				// a fresh param holding only DmgRate, and the last reuses the original param with
				// its other keys. For example, rates [1.0, 1.5] with DmgRate 2 add a new param
				// with DmgRate 2, then the original param with DmgRate 3.
				for (int i = 0, count = response.AtkRates.Count; i < count; i++) {
					float rate = (float) response.AtkRates[i];
					float adjustedDmgRate = Mathf.Max(rate * param.DmgRate, 0);
					
					if (i < count - 1) {
						var extraParam = new BattleParamKeyMap();
						extraParam.SetValue(BattleParamKey.DmgRate, adjustedDmgRate);
						BaseParamList.Add(extraParam);
					}
					else {
						param.SetValue(BattleParamKey.DmgRate, adjustedDmgRate);
						BaseParamList.Add(param);
					}
				}
			}
			else {
				BaseParamList.Add(param);
			}
			
			// Overwritten for each param, so the last param's Count wins, defaulting to 1.
			ActionCount = param.GetInt(BattleParamKey.Count, 1);
		}
	}

	/// <summary>
	/// 指定モーションIdを変換する.
	/// </summary>
	/// <param name="motionId">Motion identifier.</param>
	private string CollectMotionId(string motionId) {
		// Only "attack1" and "skill1" are renamed; every other id passes through unchanged.
		if (motionId == "attack1") {
			return "attack";
		}
		if (motionId == "skill1") {
			return "skill";
		}
		return motionId;
	}
}
