// Stand-in for UnityEngine: AudioClip as plain data (no sound is played).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }
	}
}
