// Stand-in for CodeStage Anti-Cheat Toolkit: ObscuredCheatDetector; managed memory here is never patched from outside, so no cheat is ever detected.
namespace CodeStage.AntiCheat.Detectors
{
	public static class ObscuredCheatDetector
	{
		public static bool IsCheatDetected {
			get { return false; }
		}
	}
}
