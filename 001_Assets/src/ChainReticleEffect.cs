/*
 * Plays the chain reticle animation so that a clip's chain-hit moment lines up with a given time.
 * OnValidate reads each animator clip's "OnChainHit" event time and clip length into the frame
 * list. Play looks up that frame, works out a start time, and waits frame by frame until that time
 * passes. Only then does PlayCore activate the animator and jump into the clip at the elapsed
 * offset. The pending name and start time are shared fields, and Stop cancels any waiting play and
 * resets them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

using UniLinq;


/// <summary>
/// チェイン表記を制御するエフェクト.
/// </summary>
public class ChainReticleEffect : MonoBehaviour 
{
	#region Serializable
	/// <summary>
	/// チェイン表記フレーム情報.
	/// </summary>
	[Serializable]
	public class ChainReticleFrame
	{
		#region Fields
		[SerializeField]
		private string name;
		[SerializeField]
		private float time;
		[SerializeField]
		private float length;
		#endregion

		#region Propertites
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}
		public float Time
		{
			get
			{
				return this.time;
			}
			set
			{
				this.time = value;
			}
		}
		public float Length
		{
			get
			{
				return this.length;
			}
			set
			{
				this.length = value;
			}
		}
		#endregion
	}
	#endregion

	#region Constants
	private static readonly int SAME_PLAYING_COUNT = 1;

	/// <summary>
	/// Maps each reticle type to an animator state name; PlayRandom picks among these keys.
	/// </summary>
	private static readonly Dictionary<ChainReticleType, string> TYPE_MAP = new Dictionary<ChainReticleType, string>
	{
		{ ChainReticleType.Normal,				"UnitChain" },
		{ ChainReticleType.Fast,				"UnitChain2" },
		{ ChainReticleType.Slow,				"UnitChain3" },
		{ ChainReticleType.Acceleration,		"UnitChain4" },
		{ ChainReticleType.ChangeUp,			"UnitChain5" },
		{ ChainReticleType.Overlap,				"UnitChain6" },
	};
	#endregion

	#region Fields
	private Subject<UniRx.Unit> onChainHit;

	[SerializeField]
	private Animator animator;
	[SerializeField]
	private List<ChainReticleFrame> chainFrameList = new List<ChainReticleFrame>();

	private string animationName;
	private float animationStartTime;
	private CompositeDisposable playDisposables = new CompositeDisposable();
	#endregion

	#region Public Methods
	/// <summary>
	/// タイミング指定でエフェクトを再生させる.
	/// </summary>
	public void Play( string name, float chainHitTime )
	{
		var frame = this.GetChainFrame( name );

		// The start time is the hit time minus the clip's offset to its chain-hit event, but never
		// earlier than now. For example, a hit at 10.0 with the event at 0.4 starts at 9.6, but if
		// it is already 9.8 the start becomes 9.8.
		var delay = Mathf.Max( chainHitTime - frame.Time, Time.time );
		this.animationName = name;
		this.animationStartTime = delay;

		// Kept hidden until the start time so the reticle does not show early; PlayCore activates
		// it again.
		this.animator.gameObject.SetActive( false );

		// Checks the elapsed time on every Update and calls PlayCore once, on the first
		// non-negative value. The wait ends if the object is disabled, and it is added to
		// playDisposables so that Stop can cancel it.
		this.UpdateAsObservable()
			.Select( _ => Time.time - this.animationStartTime )
			.Where( t => 0 <= t )
			.Take( 1 )
			.TakeUntilDisable( this.gameObject )
			.Subscribe( t =>
			{
				PlayCore( t );
			})
			.AddTo(this)
			.AddTo(this.playDisposables);
	}

	public void Play( ChainReticleType type, float chainHitTime )
	{
		Play( TYPE_MAP[type], chainHitTime );
	}
	
	public void PlayRandom( float chainHitTime )
	{
		// Ordering by a fresh Guid per key shuffles the keys, so the first key is a random type.
		var type = TYPE_MAP.Keys.OrderBy( _ => Guid.NewGuid() ).First();
		Play( TYPE_MAP[type], chainHitTime );
	}

	private void PlayCore( float deltaTime )
	{
		this.animator.gameObject.SetActive( true );

		var frame = GetChainFrame( this.animationName );
		// Starts the state on layer 0, using the elapsed seconds divided by the frame's event time
		// as the normalized position; an elapsed time of 0 starts at the beginning.
		this.animator.Play( this.animationName, 0, deltaTime / frame.Time );
	}

	/// <summary>
	/// エフェクトを停止する.
	/// </summary>
	public void Stop()
	{
		// Disposing the pending subscriptions stops a queued PlayCore from firing after Stop.
		this.playDisposables.Clear();
		this.animationName = String.Empty;
		this.animationStartTime = 0;
	}

	public ChainReticleFrame GetChainFrame( string name )
	{
		// An unknown name falls back to a new frame with only Name set, so its Time and Length are
		// 0.
		return this.chainFrameList.Find( chainFrame => chainFrame.Name == name ) ?? new ChainReticleFrame { Name = name };
	}

	private void OnValidate()
	{
		// animatorから再生時間を取得.
		if( this.animator != null )
		{
			if( this.animator.runtimeAnimatorController != null )
			{
				// The list is rebuilt from scratch on each validation. Clips without an OnChainHit
				// event are left out, so lookups for them get the fallback frame.
				this.chainFrameList.Clear();

				var clips = this.animator.runtimeAnimatorController.animationClips;
				foreach( var clip in clips )
				{
					var events = clip.events;
					var chainHitEvent = events.FirstOrDefault( ev => ev.functionName == "OnChainHit" );
					if( chainHitEvent != null )
					{
						this.chainFrameList.Add( new ChainReticleFrame
						{
							Name   = clip.name,
							Time   = chainHitEvent.time,
							Length = clip.length,
						} );
					}
				}
			}
		}
	}
	#endregion
}
