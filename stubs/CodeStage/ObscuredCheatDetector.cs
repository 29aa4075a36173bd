// Stand-in for CodeStage Anti-Cheat Toolkit: ObscuredCheatDetector (nothing is tampered with on the stand-in device).
namespace CodeStage.AntiCheat.Detectors
{
	public static class ObscuredCheatDetector
	{
		public static bool IsCheatDetected {
			get { return false; }
		}
	}
}
