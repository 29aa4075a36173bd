// Stand-in for UnityEngine: Keyframe and AnimationCurve (Hermite curves).
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			this.inTangent = 0f;
			this.outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		Keyframe[] keyframes;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public AnimationCurve()
		{
			this.keys = new Keyframe[0];
		}

		public Keyframe[] keys {
			get { return (Keyframe[])keyframes.Clone(); }
			set {
				keyframes = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(keyframes, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length { get { return keyframes.Length; } }

		public Keyframe this[int index] { get { return keyframes[index]; } }

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		// Outside the keys the curve holds its end values.
		public float Evaluate(float time)
		{
			int n = keyframes.Length;
			if (n == 0) {
				return 0f;
			}
			if (n == 1 || time <= keyframes[0].time) {
				return keyframes[0].value;
			}
			if (time >= keyframes[n - 1].time) {
				return keyframes[n - 1].value;
			}
			int i = 0;
			while (time > keyframes[i + 1].time) {
				i++;
			}
			Keyframe k0 = keyframes[i];
			Keyframe k1 = keyframes[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f) {
				return k1.value;
			}
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) {
				return k0.value;
			}
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}
	}
}
