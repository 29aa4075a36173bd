public enum SphereState
{
	Lock,	// チャージ中.
	Ready,	// 使用可能.
}
