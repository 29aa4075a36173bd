/*
 * Builds and starts a player unit's normal attack. The constructors bind the command to a turn and
 * a target unit id. Create also records whether the attack continues a chain and sets the Attack
 * motion. Range and reach come from the source unit's own attack stats, and OnExecute hands the
 * command to the source actor's attack RPC.
 */
using UnityEngine;


/// <summary>
/// プレイヤユニットが通常攻撃を行うコマンド.
/// </summary>
public class AttackActionCommand : PlayerTurnActionCommand
{
	#region Constructors
	public AttackActionCommand() 
	{
	}
	public AttackActionCommand( Turn turn, BattleUnit targetUnit )
	:
		this( turn, targetUnit.TryGetUniqueId() )
	{	
	}	
	public AttackActionCommand( Turn turn, int targetUnitId )
	:
		this()
	{
		this.Initialize( turn );
		this.TargetUnitId = targetUnitId;
	}
	#endregion Constructors
			
	#region Properties
	public override UnitRange ActionRange
	{
		get
		{
			return this.SourceUnit.AttackRange;
		}
	}
	public override int ActionReach
	{
		get
		{
			return this.SourceUnit.AttackReach;
		}
	}
	#endregion Properties

	#region Static Methods
	/// <summary>
	/// 通常攻撃の開始処理.
	/// </summary>
	public override void OnExecute()
	{
		SourceActor.ExecuteAttackRPC( TargetActor, this );
	}
	
	/// <summary>
	/// 通常攻撃用のコマンドを生成
	/// </summary>
	public static AttackActionCommand Create( Turn turn, BattleUnit mainTargetUnit, bool isChain )
	{
		var command = new AttackActionCommand( turn, mainTargetUnit );
		command.IsChain = isChain;
		command.MotionType = UnitMotionType.Attack;
		return command;
	}
	#endregion Static Methods
}
