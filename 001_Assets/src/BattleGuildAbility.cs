/*
 * Wraps a guild battle ability response. At construction it casts the target id to UnitTargetType
 * and wraps the base parameter map in a BattleParamKeyMap.
 */
using System.Collections.Generic;

public class BattleGuildAbility
{
	public API.GuildBattleAbilityInfoResponse Response { get; private set; }

	public UnitTargetType TargetType { get; private set; }

	public BattleParamKeyMap ParamMap { get; private set; }

	public int Id => Response.Id;

	public BattleGuildAbility(API.GuildBattleAbilityInfoResponse response)
	{
		Response = response;
		TargetType = (UnitTargetType)response.TargetId;
		ParamMap = new BattleParamKeyMap((Dictionary<string, object>)response.BaseParamMap);
	}
}
