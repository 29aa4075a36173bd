/// <summary>
/// Battle lifecycle states, implicitly numbered from Init zero to Teardown.
/// </summary>
public enum BattleState
{
	Init,
	PrepareBattle,
	PrepareWave,
	Ready,
	ConfirmRetry,		// バトル失敗後のリトライ確認
	Teardown
}
