/*
 * Decides Time.timeScale each LateUpdate from three sources in fixed priority: a counted system
 * pause, then a timed pause, then a timed scale change, with the base scale as the fallback. Timed
 * states count unscaled time, so they keep running while the game is paused at scale 0.
 */
using UnityEngine;

public class TimeScaleScreenEffect : MonoBehaviour {

	interface ITimeScaleState {
		float TimeScale { get; }
		bool LateUpdate();
	}

	abstract class TimerState : ITimeScaleState {
		public float Current { get; private set; }
		public float Duration { get; private set; }
		bool isFirstFrame;

		public TimerState() {
			Current = 0;
			Duration = 0;
			isFirstFrame = false;
		}
		
		/// <summary>
		/// A new request while active restarts the timer only if it would end later. Example:
		/// Duration 1.0, Current 0.6 and delta 0.02: a 0.3 request gives 0.92 and is ignored, while
		/// a 0.5 request gives 1.12 and restarts at 0 with Duration 0.5.
		/// </summary>
		public void OnBegin(float duration) {
			if ( IsActive ) {
				float current = this.Current + this.DeltaTime + duration;
				if ( current > this.Duration ) {
					this.isFirstFrame = true;
				}
			}
			else {
				this.isFirstFrame = true;
			}
			if ( this.isFirstFrame ) {
				Current = 0;
				Duration = duration;
			}
		}
		public bool LateUpdate() {
			if ( !IsActive ) {
				return false;
			}
			Current += DeltaTime;
			isFirstFrame = false;
			if ( Current >= Duration ) {
				Current = 0;
				Duration = 0;
				isFirstFrame = false;
			}
			return true;
		}

		public float DeltaTime {
			get {
				// The frame a timer starts on is not counted toward its duration.
				if ( isFirstFrame ) {
					return 0;
				}
				return Time.unscaledDeltaTime;
			}
		}

		public bool IsActive {
			get { return Duration > 0; }
		}

		public abstract float TimeScale { get; }
	}

	class SystemPauseState : ITimeScaleState {
		public int ScopeCount { get; private set; }
		public bool IsActive { get; private set; }
		public SystemPauseState() {
			ScopeCount = 0;
			IsActive = false;
		}
		public void Begin() {
			ScopeCount++;
			IsActive = true;
		}

		public void End(bool isForce) {
			if ( isForce ) {
				ScopeCount = 0;
				return;
			}
			// Extra resumes cannot push the count below zero; forcing drops every scope at once.
			ScopeCount = Mathf.Max(ScopeCount - 1, 0);
		}

		public bool LateUpdate() {
			if ( IsActive ) {
				// IsActive is cleared here rather than in End, so the first LateUpdate after the
				// last resume still sets scale 0.
				if ( ScopeCount <= 0 ) {
					ScopeCount = 0;
					IsActive = false;
				}
				return true;
			}
			return false;
		}

		public float TimeScale {
			get { return 0; }
		}
	}

	class PauseState : TimerState {
		public PauseState() {
		}
		public void Begin(float duration) {
			OnBegin(duration);
		}
		public override float TimeScale {
			get { return 0; }
		}
	}           

	class TimeScaleState : TimerState {
		public float timeScale = 1;
		public TimeScaleState() {
		}
		public void Begin(float timeScale, float duration) {
			this.timeScale = timeScale;
			OnBegin(duration);
		}
		public override float TimeScale {
			get { return timeScale; }
		}
	}           

	SystemPauseState systemPauseState;
	PauseState pauseState;
	TimeScaleState timeScaleState;

	void Awake() {
		systemPauseState = new SystemPauseState();
		pauseState = new PauseState();
		timeScaleState = new TimeScaleState();
	}
	
	public void SystemPause() {
		systemPauseState.Begin();
	}
	
	public void SystemResume(bool isForce = false) {
		systemPauseState.End(isForce);
	}

	public void BeginPause(float duration) {
		pauseState.Begin(duration);
	}

	public void BeginTimeScale(float timeScale, float duration) {
		timeScaleState.Begin(timeScale, duration);
	}

	float baseTimeScale = 1;
	public void SetBaseTimeScale(float timeScale) {
		this.baseTimeScale = timeScale;
	}

	void LateUpdate() {
		if ( systemPauseState.LateUpdate() ) {
			// Only the first active state is updated; lower states skip LateUpdate that frame, so
			// their timers hold.
			SetTimeScale(systemPauseState.TimeScale);
		}
		else if ( pauseState.LateUpdate() ) {
			SetTimeScale(pauseState.TimeScale);
		}
		else if ( timeScaleState.LateUpdate() ) {
			SetTimeScale(timeScaleState.TimeScale);
		}
		else {
			SetTimeScale(baseTimeScale);
		}
	}

	void SetTimeScale(float timeScale) {
		// Writes only on a real change, compared with Mathf.Approximately.
		if ( !Mathf.Approximately(Time.timeScale, timeScale) ) {
			Time.timeScale = timeScale;
		}
	}
}
