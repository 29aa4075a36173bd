public enum WavePhase
{
	None,
	SpawnUnit,	// ユニット出現.
	Ready,		// 準備完了.
}
