// Stand-in for UnityEngine: Animator, its controllers, clips and state info (no poses are computed).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// A state without a clip lasts one second, as an empty state does in Unity.
		const float StateLength = 1f;

		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> integers = new Dictionary<int, int>();
		readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		readonly HashSet<int> triggers = new HashSet<int>();

		int stateHash;
		float stateStartTime;
		float stateStartNormalized;

		public float speed = 1f;
		public bool fireEvents = true;
		public RuntimeAnimatorController runtimeAnimatorController;

		public static int StringToHash(string name)
		{
			return (int)Crc32(name ?? "");
		}

		static uint Crc32(string text)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(text)) {
				crc ^= b;
				for (int k = 0; k < 8; k++) {
					crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
				}
			}
			return ~crc;
		}

		public void Play(string stateName)
		{
			Play(StringToHash(stateName), -1, 0f);
		}

		public void Play(string stateName, int layer)
		{
			Play(StringToHash(stateName), layer, 0f);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		public void Play(int stateNameHash)
		{
			Play(stateNameHash, -1, 0f);
		}

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			stateHash = stateNameHash;
			stateStartTime = Time.time;
			stateStartNormalized = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}

		public void Rebind()
		{
			floats.Clear();
			integers.Clear();
			bools.Clear();
			triggers.Clear();
			stateHash = 0;
			stateStartTime = Time.time;
			stateStartNormalized = 0f;
		}

		public void SetTrigger(string name) { triggers.Add(StringToHash(name)); }
		public void SetTrigger(int id) { triggers.Add(id); }
		public void ResetTrigger(string name) { triggers.Remove(StringToHash(name)); }
		public void ResetTrigger(int id) { triggers.Remove(id); }

		public void SetInteger(string name, int value) { integers[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { integers[id] = value; }
		public int GetInteger(string name) { int v; integers.TryGetValue(StringToHash(name), out v); return v; }

		public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
		public bool GetBool(string name) { bool v; bools.TryGetValue(StringToHash(name), out v); return v; }

		public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
		public float GetFloat(string name) { float v; floats.TryGetValue(StringToHash(name), out v); return v; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			float normalized = stateStartNormalized + (Time.time - stateStartTime) * speed / StateLength;
			return new AnimatorStateInfo(stateHash, StateLength, normalized);
		}

		// Controllers here carry no state machine behaviours.
		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			return null;
		}
	}

	public struct AnimatorStateInfo
	{
		readonly int nameHash;
		readonly float stateLength;
		readonly float stateNormalizedTime;

		public AnimatorStateInfo(int nameHash, float length, float normalizedTime)
		{
			this.nameHash = nameHash;
			this.stateLength = length;
			this.stateNormalizedTime = normalizedTime;
		}

		public int shortNameHash { get { return nameHash; } }
		public int fullPathHash { get { return nameHash; } }
		public float length { get { return stateLength; } }
		public float normalizedTime { get { return stateNormalizedTime; } }

		public bool IsName(string name)
		{
			return Animator.StringToHash(name) == nameHash;
		}
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public class AnimationClip : Object
	{
		public float length;
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	public class AnimationEvent
	{
		public string functionName;
		public float time;
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
	}
}
