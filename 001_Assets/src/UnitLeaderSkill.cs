/*
 * Holds a leader skill record and a parameter map built once from its base parameters in the
 * constructor. The target type and the name are read from the record on each access.
 */
using UnityEngine;

/// <summary>
/// リーダースキル
/// </summary>
public class UnitLeaderSkill {

    public UnitLeaderSkill(API.LeaderSkillResponse response) {
        this.Response = response;
        this.ParamMap = new BattleParamKeyMap(response.BaseParamMap);
    }

    public API.LeaderSkillResponse Response { get; private set; }

    /// <summary>基礎パラメータマスタ</summary>
    public BattleParamKeyMap ParamMap { get; private set; }

    public UnitTargetType TargetType { get { return (UnitTargetType)this.Response.TargetId; } }

    /// <summary>
    /// スキル名
    /// </summary>
    public string Name { get { return Response.Name; } }
}
