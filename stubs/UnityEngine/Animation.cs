// Stand-in for UnityEngine: the legacy Animation component (plays its clip's length of time; no poses).
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		bool playing;
		float startTime;

		public AnimationClip clip;

		public bool isPlaying {
			get { return playing && clip != null && Time.time - startTime < clip.length; }
		}

		public bool Play()
		{
			if (clip == null) {
				return false;
			}
			playing = true;
			startTime = Time.time;
			return true;
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
