// Stand-in for UnityEngine: ParticleSystem as plain settings and a play clock (no particles are made).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float startSize = 1f;
		public float startSpeed = 5f;
		public float startRotation;
		public bool playOnAwake = true;

		public bool isPlaying { get; private set; }
		public float time { get; set; }

		public void Play()
		{
			isPlaying = true;
			time = 0f;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void Simulate(float t, bool withChildren, bool restart)
		{
			if (restart) {
				time = 0f;
			}
			time += t;
		}
	}
}
