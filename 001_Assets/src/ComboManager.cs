/*
 * Tracks chains between consecutive player actions and the combo built from them. PrepareChain
 * adds a Chain per command, keyed by the turn that follows it. ActivateChain then sets the chain's
 * finish time and shows the reticle, CheckChain tests whether the current time falls inside the
 * acceptance window, and SetChainResult records success or failure and shows the matching effect.
 * An Update subscription marks an active chain as expired once its window passes. Clear moves the
 * current combo to previous and starts a fresh one, and the reactive counts for display are copied
 * from the battle's ComboStore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

using UniLinq;

/// <summary>
/// コンボマネージャー.
/// </summary>
public class ComboManager : BattleMonoBehaviour
{
	#region Constants
	/// <summary>
	/// チェイン情報のリストはキーが0以上とする.
	/// </summary>
	private static readonly Dictionary<int, ChainTemplate> CHAIN_TEMPLATE_MAP = new Dictionary<int, ChainTemplate>
	{
		{ 0, new ChainTemplate( chainCount:		0, 
		                        skillCharge:	25,
		                        reticleType:	ReticleType.Fix, 
		                        acceptDuraton:	1.0f, 
								sphereReloadCount: 0 ) },
		{ 1, new ChainTemplate( chainCount:		1, 
		                        skillCharge:	27,
		                        reticleType:	ReticleType.Fix, 
		                        acceptDuraton:	0.9f, 
								sphereReloadCount: 0 ) },
		{ 2, new ChainTemplate( chainCount:		2, 
		                        skillCharge:	29,
		                        reticleType:	ReticleType.Fix, 
		                        acceptDuraton:	0.8f, 
								sphereReloadCount: 0 ) },
		{ 3, new ChainTemplate( chainCount:		3, 
		                        skillCharge:	31,
		                        reticleType:	ReticleType.Random, 
		                        acceptDuraton:	0.6f, 
								sphereReloadCount: 0 ) },
		{ 4, new ChainTemplate( chainCount:		4, 
		                        skillCharge:	33,
		                        reticleType:	ReticleType.Random, 
		                        acceptDuraton:	0.4f, 
								sphereReloadCount: 0 ) },
		{ 5, new ChainTemplate( chainCount:		5, 
		                        skillCharge:	35,
		                        reticleType:	ReticleType.Random, 
		                        acceptDuraton:	0.2f, 
								sphereReloadCount: 0 ) },
	};
	#endregion

	#region Class
	/// <summary>
	/// チェインクラス.
	/// </summary>
	public class Chain
	{
		#region Constants
		/// <summary>
		/// 受け付け終了区間 = 開始から1.6
		/// </summary>
		public static readonly float		MAX_ACCEPT_DURATION = 1.6f;
		#endregion

		#region Variables
		/// <summary>
		/// Kept so that Activate can compute the finish time from the command's motion and move
		/// duration.
		/// </summary>
		private PlayerTurnActionCommand		command;
		#endregion

		#region Propertiies
		public int				TurnId { get; private set; }
		public int				NextTurnId { get; private set; }
		public UnitActor		SourceUnit { get; private set; }
		public UnitActor		TargetUnit { get; private set; }
		/// <summary>
		/// FinishAt stays 0 until Activate is called; IsActive treats 0 as not started.
		/// </summary>
		public float			FinishAt { get; private set; }
		public float			BeforeAcceptDuration { get; private set; }
		public float			AfterAcceptDuration { get; private set; }
		public int				ChainCount { get; private set; }
		public int				MaxHit { get; private set; } // 最大ヒット数.
		public int				CurrentHit { get; private set; } // 現在何回目のヒットか.
		public ChainResult		Result		{ get; set; }
		#endregion

		#region Constructor
		public Chain( int nextTurnId, int chainCount, PlayerTurnActionCommand command )
		{
			this.TurnId					= command.TurnId;
			this.NextTurnId				= nextTurnId;
			this.SourceUnit				= command.SourceActor;
			this.TargetUnit				= command.TargetActor;
			this.ChainCount				= chainCount;
			this.MaxHit					= command.SourceUnit.AttackCount; // スキルじゃないのでattackCountを読む
			this.CurrentHit				= 0;
			this.FinishAt				= 0;
			// The durations are read through ComboManager.Instance, so a Chain can only be built
			// while a battle manager exists.
			this.BeforeAcceptDuration	= this.ComputeBeforeAcceptDuration();
			this.AfterAcceptDuration	= this.ComputeAfterAcceptDuration();
			this.command				= command;

			// チェイン不可能命令なら、この時点で失敗しているとみなす.
			if( command.IsChainable )
			{
				this.Result				= ChainResult.None;
			}
			else
			{
				this.Result				= ChainResult.Fail;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// チェインを起動する.
		/// </summary>
		public void Activate()
		{
			this.FinishAt			= this.ComputeChainFinishAt( this.SourceUnit, this.command );
		}

		/// <summary>
		/// ヒット数を増やす.
		/// </summary>
		public int IncrementHit()
		{
			// Returns the hit count after it has been incremented.
			return this.CurrentHit += 1;
		}

		/// <summary>
		/// 指定時間の時にチェイン受付位置にあるかどうか.
		/// </summary>
		public bool IsAcceptable( float currentTime )
		{
			// The window runs from FinishAt minus the before-duration (clamped at 0) to FinishAt
			// plus the after-duration. For example, outside the tutorial, with chain count 2 and
			// FinishAt 12.0, the window is 12.0 to 12.8.
			var from	= Mathf.Max( this.FinishAt - this.BeforeAcceptDuration, 0f );
			var to		= this.FinishAt + this.AfterAcceptDuration;

			return from <= currentTime && currentTime <= to;
		}

		/// <summary>
		/// チェインが起動中かどうか.
		/// </summary>
		public bool IsActive()
		{
			// A chain is active only while it has started and has no result yet.
			return ( 0 < this.FinishAt && !this.HasResult() );
		}

		/// <summary>
		/// チェインが成功しているかどうか.
		/// </summary>
		public bool IsSuccess()
		{
			return this.Result == ChainResult.Success;
		}

		/// <summary>
		/// チェインが決した結果かどうか.
		/// </summary>
		public bool HasResult()
		{
			return this.Result != ChainResult.None;
		}

		/// <summary>
		/// チェインの有効期限が終わっているかどうか.
		/// </summary>
		public bool IsExpire()
		{
			// Expiry uses the fixed 1.6 seconds, not the template duration; a FinishAt of 12.0
			// expires at 13.6 on BattleTime.
			return this.FinishAt + MAX_ACCEPT_DURATION <= BattleTime.time;
		}

		/// <summary>
		/// The finish time is the current battle time plus the motion's last-hit frame time plus
		/// the move duration. For example, 10.0 + 1.2 + 0.8 gives 12.0.
		/// </summary>
		private float ComputeChainFinishAt( UnitActor sourceUnit, PlayerTurnActionCommand command )
		{
			var battleTime	= BattleTime.time;
			var moveTime	= command.ComputeMoveDuration();

			var frame		= sourceUnit.Animation.GetAnimationFrameOrDefault( command.MotionType );
			var startTime	= battleTime + frame.FirstHitFrameTime;
			var endTime		= battleTime + frame.LastHitFrameTime;

			// 最終ヒットの位置から移動時間分加算した時間.
			return endTime + moveTime;
		}

		/// <summary>
		/// 入力猶予時間(前）
		/// </summary>
		public float ComputeBeforeAcceptDuration()
		{
			return ComboManager.Instance.GetChainBeforeAcceptDuration( this.ChainCount );
		}
		
		/// <summary>
		/// 入力猶予時間(後）
		/// </summary>
		public float ComputeAfterAcceptDuration()
		{
			return ComboManager.Instance.GetChainAfterAcceptDuration( this.ChainCount );
		}
		#endregion
	}

	/// <summary>
	/// コンボクラス.
	/// </summary>
	public class Combo
	{
		#region Constants
		/// <summary>
		/// A single shared empty combo instance.
		/// </summary>
		public static readonly Combo	Empty = new Combo();
		#endregion

		#region Properties
		public List<Chain>		ChainList { get; private set; }

		/// <summary>
		/// ヒット数.
		/// </summary>
		public int					HitCount
		{
			get
			{
				return this.ChainList.Sum( chain => chain.CurrentHit );
			}
		}

		public int					MaxHitCount
		{
			get
			{
				return this.ChainList.Sum( chain => chain.MaxHit );
			}
		}

		/// <summary>
		/// チェインしたときの計算でしか使用するべきではない.
		/// </summary>
		public int					FirstHitCount
		{
			get
			{
				// Sums MaxHit over every chain except the last, so one or zero chains give 0. For
				// example, MaxHit values 3, 2 and 4 give 5.
				return this.ChainList.Take(Mathf.Max(this.ChainList.Count - 1, 0)).Sum( chain => chain.MaxHit );
			}
		}

		public int					ChainCount
		{
			get
			{
				// Counts only the successful chains, capped at 99.
				return Mathf.Min( this.ChainList.Where( chain => chain.IsSuccess() ).Count(), 99 );
			}
		}
		
		public bool					WillChain
		{
			get
			{
				return this.ChainCount > 0;
			}
		}
		#endregion

		public Combo()
		{
			this.ChainList = new List<Chain>();
		}

		/// <summary>
		/// チェインを追加.
		/// </summary>
		public void Add( Chain chain )
		{
			this.ChainList.Add( chain );
		}

		/// <summary>
		/// 指定ユニットのチェインがこのコンボに含まれているかどうか.
		/// </summary>
		public bool Contains( UnitActor unit )
		{
			return this.ChainList.Any( chain => chain.SourceUnit.Unit.Id == unit.Unit.Id );
		}

		/// <summary>
		/// ユニットに対応するチェインを検索する.
		/// </summary>
		public Chain FindChain( UnitActor unit )
		{
			// Takes the last match, so a unit with several chains resolves to its newest one.
			var chain = this.ChainList.LastOrDefault( c => c.SourceUnit.Unit.Id == unit.Unit.Id );
			if( chain == null )
			{
				return null;
			}
			return chain;
		}

		/// <summary>
		/// 指定ターンIDのチェインを検索する.
		/// </summary>
		public Chain FindChain( int turnId )
		{
			// Returns the first chain whose TurnId matches, or null.
			return this.ChainList.Find( chain => chain.TurnId == turnId );
		}

		/// <summary>
		/// 格納しているチェイン情報を初期化する.
		/// </summary>
		public void Clear()
		{
			this.ChainList.Clear();
		}
	}
	#endregion
	
	#region Variables
	private Subject<GuardResult>	onComboGuard				= new Subject<GuardResult>();
	private Subject<Chain>			onChainExpireSubject		= new Subject<Chain>();
	
	private Combo					currentCombo				= new Combo();
	public				Combo					previousCombo				= new Combo();
	/// <summary>
	/// Counts shown to observers; they are copied from ComboStore rather than computed here.
	/// </summary>
	public ReactiveProperty<int>	ChainCount					= new ReactiveProperty<int>(0);
	public ReactiveProperty<int> 	ComboCount					= new ReactiveProperty<int>(0);
	/// <summary>
	/// The last reticle shown, kept so that a failed chain can hide it.
	/// </summary>
	private GameObject				chainReticleObject;
	#endregion

	#region Properites
	public	ComboStore				ComboStore
	{
		get
		{
			return this.Battle.ComboStore;
		}
	}
	public static ComboManager Instance
	{
		get
		{
			return (BattleManager.Instance).ComboManager;
		}
	}

	public Combo				CurrentCombo
	{
		get
		{
			return this.currentCombo;
		}
	}
	public Combo				PreviousCombo
	{
		get
		{
			return this.previousCombo;
		}
	}
	public List<Chain>			ChainList
	{
		get
		{
			return this.CurrentCombo.ChainList;
		}
	}
	/// <summary>
	/// 最後のチェインを取得する.
	/// </summary>
	public Chain				CurrentChain
	{
		get
		{
			// Returns the last chain that already has a result, which is not necessarily the last
			// one added.
			return this.ChainList.LastOrDefault( chain => chain.HasResult() );
		}
	}
	#endregion
	
	#region Public Methods
	/// <summary>
	/// コンボ成功時のガードイベントを設定.
	/// </summary>
	public IObservable<GuardResult> OnComboGuard()
	{
		return this.onComboGuard;
	}

	/// <summary>
	/// チェインの有効期限切れイベント取得.
	/// </summary>
	public IObservable<Chain> OnChainExpireAsObservable()
	{
		return this.onChainExpireSubject.AsObservable();
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Prepare()
	{
		this.chainReticleObject = null;
		//コンボリストの初期化
		this.currentCombo.Clear();
		this.previousCombo.Clear();

		// イベントの設定
		this.PrepareEvents();

		//コンボカウント初期化時の値取得
		ComboCount.Value = this.ComboStore.ComboCount;
		//チェインカウント初期化時取得
		ChainCount.Value = this.ComboStore.ChainCount;
	}
	
	public void PrepareEvents()
	{
		// Each frame takes only the first active chain, so at most one chain is checked for expiry
		// per frame.
		var updateEvent = this.UpdateAsObservable()
			.Select( _ => this.ChainList.Find( chain => chain.IsActive() ) );

		updateEvent
			.Where( chain => chain != null && chain.IsExpire() )
			.Subscribe( chain =>
			{
				// Setting Expire gives the chain a result, so it stops being active and the event
				// fires only once for it.
				chain.Result = ChainResult.Expire;
				this.onChainExpireSubject.OnNext( chain );
			})
			.AddTo(this);
	}

	/// <summary>
	/// 後始末する.
	/// </summary>
	public void Teardown()
	{
		this.chainReticleObject = null;
		this.currentCombo.Clear();
		this.previousCombo.Clear();
	}

	/// <summary>
	/// 現在最後に行った攻撃でチェインが可能かどうか.
	/// </summary>
	public bool CheckChain( int turnId )
	{
		// Matches on NextTurnId, which finds the chain prepared by the previous action for the
		// turn now acting.
		var chain = this.CurrentCombo.ChainList.Find( c => c.NextTurnId == turnId );

		// チェインには最後に動いたユニットに対応したチェイン情報があるはずなので.
		if( chain == null )
		{
			return false;
		}

		// タイミングがチェイン監視時間内であるかどうか.
		var currentTime = Time.time;
		if( chain.IsAcceptable( currentTime ) )
		{
			return true;
		}
		return false;
	}
	
	public void PrepareChain( int nextTurnId, PlayerTurnActionCommand command )
	{
		// The new chain takes the current ChainCount value, so its template and windows follow the
		// running chain count.
		var chain = new Chain( nextTurnId, this.ChainCount.Value, command );

		this.CurrentCombo.Add( chain );
	}

	/// <summary>
	/// チェイン情報を起動する. サーバーでのユニットの移動履歴が決定した際に行う.
	/// </summary>
	public void ActivateChain( int turnId )
	{
		var chain = this.CurrentCombo.FindChain( turnId );
		// Skips chains that already have a result, such as commands marked Fail at construction
		// because they cannot chain; those get no reticle.
		if( chain == null || chain.HasResult() )
		{
			return;
		}

		chain.Activate();
		if( chain.IsActive() )
		{
			// チェインレティクル.
			var chainReticleObject	= BattleEffectManager.Instance.ShowEffect( EffectType.UnitChain, chain.TargetUnit.CharacterModel, true );
			var chainReticle		= chainReticleObject.GetComponent<ChainReticleEffect>();

			var template			= GetChainTemplate( chain.ChainCount );
			// Templates for chain count 3 and above use a random reticle; lower counts use Normal.
			if( template.ReticleType == ReticleType.Random )
			{
				chainReticle.PlayRandom( chain.FinishAt );
			}
			else
			{
				chainReticle.Play( ChainReticleType.Normal, chain.FinishAt );
			}

			this.chainReticleObject	= chainReticleObject;
		}
	}

	/// <summary>
	/// 事前に取得しておいたチェインの成功・失敗の結果を伝える.
	/// </summary>
	/// <param name="turnId">Chain turn identifier.</param>
	/// <param name="isChain">コンボが成功したか</param>
	public void SetChainResult( int turnId, bool isChain )
	{
		// Looks up the chain by NextTurnId, as CheckChain does, whereas ActivateChain uses TurnId.
		var chain = this.CurrentCombo.ChainList.Find( c => c.NextTurnId == turnId );

		if( chain == null || chain.HasResult() )
		{
			return;
		}

		if( isChain )
		{
			chain.Result = ChainResult.Success;

			// チェインヒットエフェクト.
			var chainSuccessObject	= BattleEffectManager.Instance.ShowEffect( EffectType.UnitChainSuccess, chain.TargetUnit.CharacterModel, true );
			var chainSuccess		= chainSuccessObject.GetComponent<ChainSuccessEffect>();
			// The effect's sound pitch follows the store's chain count.
			chainSuccess.Prepare( this.ComboStore.ChainCount );
		}
		else
		{
			chain.Result = ChainResult.Fail;

			// チェインヒットエフェクト.
			BattleEffectManager.Instance.ShowEffect( EffectType.UnitChainFail, chain.TargetUnit.CharacterModel, true );
			if( this.chainReticleObject != null )
			{
				this.chainReticleObject.SetActive( false );
			}
		}

		// The displayed count is read back from the store rather than counted here.
		ChainCount.Value = this.ComboStore.ChainCount;
	}

	/// <summary>
	/// ヒット数をインクリメントする.
	/// </summary>
	public void IncrementHit( int turnId )
	{
		//インクリメント
		this.ComboCount.Value = Mathf.Min( this.ComboCount.Value + 1 , this.ComboStore.ComboCount );
	}

	/// <summary>
	/// ヒットカウントを最初から数え直す.
	/// </summary>
	/// <description>
	/// 失敗したチェインの数値をリセットするのではなく、コンボカウントが最初からになるようにする.
	/// </description>
	public void ClearComboCount()
	{
		// コンボ自体のクリア.
		this.ComboStore.ClearCombo();
		// Forces a notification so subscribers react even when the value is unchanged.
		this.ComboCount.SetValueAndForceNotify( this.ComboStore.ComboCount );
	}
	
	/// <summary>
	/// チェイン情報をクリアする.
	/// </summary>
	public void Clear()
	{
		// 前回のコンボリストを保管しておく(ダメージ計算に使用)
		Combo _SwapCombo = previousCombo;
		// Swaps the two Combo objects: previous becomes the combo that just finished, and the old
		// previous is cleared and reused as the new current.
		previousCombo = currentCombo;
		currentCombo = _SwapCombo;
		currentCombo.Clear();

		this.ComboStore.ClearChain();
		this.ChainCount.Value = 0;
	}

	/// <summary>
	/// カウンター発動などによるガードの結果をコンボ側に反映する.
	/// </summary>
	public void ApplyGuardResult( GuardDamageCommand command )
	{
		// ガードダメージフレームの性質, このガードダメージコマンドが連鎖して実行されたコマンドかどうか.
		// 連鎖時はドラゴンに対してガードが固定で判定されることがあるため、コンボカウントに関する処理はスキップする必要がある.
		if( !command.DamageFrame.CanGuard ) 
		{
			return;
		}

		var guardResult = command.Result;

		// A failed guard resets the combo count; the guard event fires in both cases.
		if (!GuardManager.IsGuardResultSuccess(guardResult) )
		{
			this.ClearComboCount();
		}
		this.onComboGuard.OnNext( guardResult );
	}
	/// <summary>
	/// チェインテンプレートを取得.
	/// </summary>
	public static ChainTemplate GetChainTemplate( int chainCount )
	{
		// チェインはインデックスを超える場合は最後の値を参照する.
		var key = Mathf.Clamp( chainCount, 0, CHAIN_TEMPLATE_MAP.Count - 1 );
		return CHAIN_TEMPLATE_MAP[ key ];
	}
	
	/// <summary>
	/// チェイン受付・判定前加算秒数.
	/// </summary>
	public float GetChainBeforeAcceptDuration( int chainCount )
	{
		// Only the tutorial adds a 0.2-second window before the finish time.
		if( this.Battle.IsTutorial )
		{
			return 0.2f;
		}
		return 0f;
	}
	/// <summary>
	/// チェイン受付・判定後加算秒数.
	/// </summary>
	public float GetChainAfterAcceptDuration( int chainCount )
	{
		// The tutorial always allows 0.2 seconds. Otherwise the template decides, for example 0.4
		// seconds for chain count 4.
		if( this.Battle.IsTutorial )
		{
			return 0.2f;
		}

		var template = GetChainTemplate( chainCount );
		return template.AcceptDuration;
	}
	#endregion
}
