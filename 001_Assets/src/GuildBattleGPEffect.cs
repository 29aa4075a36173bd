/*
 * Spawns and animates small GP ball effects on the guild battle screen: short bursts over each of
 * three areas for every member-attack entry, and a timed occupation-bonus sequence. Prefabs are
 * loaded from Resources on first use through the properties and cached in fields. Prepare must run
 * before UpdateGetGPEffects, because that method first stops and clears the coroutine list Prepare
 * creates and then starts one burst coroutine per entry. OccupationBonusEffectCoroutine shows a
 * banner, runs one coroutine per area whose moving balls call back into the header to add GP in
 * steps, and finally has the header snap to the fetched totals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildBattleGPEffect : GuildBattleMonoBehaviour 
{
	#region 変数
	/// <summary>
	/// Filled on first access by GpEffectPrefabList with one loaded prefab per path, in the same
	/// order as GP_EFFECT_PREFAB_PATH_LIST.
	/// </summary>
	private List<Object> gpEffectPrefabList;
	private Object neutralGpEffectPrefab;

	private Object occupationBonusEffectPrefab;
	private Object occupationBonusAllGetEffectPrefab;
	private Object occupationBonusAllLostEffectPrefab;

	/// <summary>
	/// Handles of running burst coroutines, kept so the next UpdateGetGPEffects can stop them; it
	/// stays null until Prepare runs.
	/// </summary>
	private List<Coroutine> gpEffectCoroutineList;

	private readonly List<string> GP_EFFECT_PREFAB_PATH_LIST = new List<string>() {
		"GuildBattle/Prefabs/GuildBattleGPEffectItemLeft",
		"GuildBattle/Prefabs/GuildBattleGPEffectItemRight"
	};

	private readonly string GP_EFFECT_NEUTRAL_PREFAB_PATH = "GuildBattle/Prefabs/GuildBattleGPEffectItemMiddle";

	private readonly string ALLY_GP_EFFECT_SPRITE_NAME = "GPBallBlue";
	private readonly string ENEMY_GP_EFFECT_SPRITE_NAME = "GPBallRed";

	/// <summary>
	/// Spawn centres looked up as (int)areaType - 1, so area values 1, 2 and 3 select entries 0, 1
	/// and 2; any other value throws ArgumentOutOfRangeException.
	/// </summary>
	private readonly List<Vector3> GP_EFFECT_SPURT_POSITION_LIST = new List<Vector3>() {
		new Vector3(-170.0f, -60.0f),
		new Vector3(5.0f, 50.0f),
		new Vector3(200.0f, -50.0f)
	};

	/// <summary>
	/// Half-width of the random jitter box around a spawn centre: each ball lands within ±30 units
	/// on x and y, or within ±60 for neutral balls.
	/// </summary>
	private readonly float GP_EFFECT_RANDOM_RATIO = 30.0f;
	private readonly float GP_EFFECT_NEUTRAL_RANDOM_RATIO = 60.0f;

	// 奪取ボーナス
	private readonly string OCCUPATION_BONUS_EFFECT_PREFAB_PATH = "GuildBattle/Prefabs/GuildBattleOccupationBonusEffect";
	private readonly string OCCUPATION_BONUS_ALL_GET_EFFECT_PREFAB_PATH = "GuildBattle/Prefabs/GuildBattleOccupationAllGetEffect";
	private readonly string OCCUPATION_BONUS_ALL_LOST_EFFECT_PREFAB_PATH = "GuildBattle/Prefabs/GuildBattleOccupationAllLostEffect";
	/// <summary>
	/// The banner is destroyed after 2s, but the ball phase starts once 1s has passed.
	/// </summary>
	private readonly float OCCUPATION_BONUS_EFFECT_TIME = 1.0f;
	private readonly float OCCUPATION_BONUS_EFFECT_DESTROY_TIME = 2.0f;
	private readonly float OCCUPATION_GP_EFFECT_INTERVAL = 0.05f;
	private readonly float OCCUPATION_GP_EFFECT_MOVE_TIME = 1.0f;
	/// <summary>
	/// A moving ball waits 0.8s and then travels for 1.0s, so it arrives 1.8s after spawning; its
	/// scale-down starts at 1.7s and the object is destroyed at 2.0s.
	/// </summary>
	private readonly float OCCUPATION_GP_EFFECT_MOVE_DELAY = 0.8f;
	private readonly iTween.EaseType OCCUPATION_GP_EFFECT_EASE_TYPE = iTween.EaseType.easeInQuint;
	private readonly Vector3 OCCUPATION_GP_EFFECT_MOVE_TARGET_POSITION_ALLY = new Vector3(-210.0f, 440.0f);
	private readonly Vector3 OCCUPATION_GP_EFFECT_MOVE_TARGET_POSITION_ENEMY = new Vector3(210.0f, 440.0f);
	private readonly float OCCUPATION_GP_EFFECT_SCALE_TIME = 0.5f;
	private readonly float OCCUPATION_GP_EFFECT_SCALE_DELAY = 1.7f;
	private readonly float OCCUPATION_GP_EFFECT_DESTROY_TIME = 2.0f;
	private readonly int OCCUPATION_GP_EFFECT_NEUTRAL = 6;
	/// <summary>
	/// Each occupation ball stands for 8 GP: the count is gp / 8 capped at 10, and each ball that
	/// arrives adds 8 to the header. Example: 50 GP gives 6 balls.
	/// </summary>
	private readonly int OCCUPATION_GP_EFFECT_CREATE_RATIO = 8;
	private readonly int OCCUPATION_GP_EFFECT_CREATE_MAX = 10;

	// 獲得GP
	private readonly float GET_GP_EFFECT_INTERVAL = 0.3f;
	private readonly float GET_GP_EFFECT_SCALE_TIME = 1.0f;
	private readonly float GET_GP_EFFECT_SCALE_DELAY = 0.7f;
	private readonly float GET_GP_EFFECT_DESTROY_TIME = 2.0f;
	/// <summary>
	/// Attack bursts use gp / 8 capped at 10 with no minimum, so 20 GP gives 2 balls and 7 GP gives
	/// none.
	/// </summary>
	private readonly int GET_GP_EFFECT_CREATE_RATIO = 8;
	private readonly int GET_GP_EFFECT_CREATE_MAX = 10;
	#endregion
	#region プロパティ

	public List<Object> GpEffectPrefabList {
		get {
			if( gpEffectPrefabList == null ) {
				gpEffectPrefabList = new List<Object>();
				for(int i=0; i < GP_EFFECT_PREFAB_PATH_LIST.Count; i++) {
					gpEffectPrefabList.Add( Resources.Load( GP_EFFECT_PREFAB_PATH_LIST[i] ) );
				}
			}
			return gpEffectPrefabList;
		}
	}

	public Object NeutralGpEffectPrefab {
		get {
			if( neutralGpEffectPrefab == null ) {
				neutralGpEffectPrefab = Resources.Load( GP_EFFECT_NEUTRAL_PREFAB_PATH );
			}
			return neutralGpEffectPrefab;
		}
	}

	public Object OccupationBonusEffectPrefab {
		get {
			if( occupationBonusEffectPrefab == null ) {
				occupationBonusEffectPrefab = Resources.Load( OCCUPATION_BONUS_EFFECT_PREFAB_PATH );
			}
			return occupationBonusEffectPrefab;
		}
	}

	public Object OccupationBonusAllGetEffectPrefab {
		get {
			if( occupationBonusAllGetEffectPrefab == null ) {
				occupationBonusAllGetEffectPrefab = Resources.Load( OCCUPATION_BONUS_ALL_GET_EFFECT_PREFAB_PATH );
			}
			return occupationBonusAllGetEffectPrefab;
		}
	}

	public Object OccupationBonusAllLostEffectPrefab {
		get {
			if( occupationBonusAllLostEffectPrefab == null ) {
				occupationBonusAllLostEffectPrefab = Resources.Load( OCCUPATION_BONUS_ALL_LOST_EFFECT_PREFAB_PATH );
			}
			return occupationBonusAllLostEffectPrefab;
		}
	}
	#endregion

	#region 公開メソッド
	public void Prepare()
	{
		gpEffectCoroutineList = new List<Coroutine>();
	}

	/// <summary>
	/// Earlier bursts are stopped first so that repeated updates do not stack balls; each
	/// MemberAttacks entry then gets its own coroutine, with Base mapped to an area and Point used
	/// as the GP amount.
	/// </summary>
	public void UpdateGetGPEffects()
	{
		StopGetGPEffects();

		var memberAttackDatas = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.Effects.MemberAttacks;
		
		for(var i=0; i < memberAttackDatas.Count; i++) {
			var effect = memberAttackDatas[i];
			gpEffectCoroutineList.Add( StartCoroutine( GetGPEffectCoroutine( GuildBattle.ToAreaType( effect.Base ), effect.Point ) ) );
		}	
	}

	/// <summary>
	/// The banner is chosen in this order: all-ally first, then all-enemy, then the generic one, so
	/// the all-get banner wins if both flags are set.
	/// </summary>
	public IEnumerator OccupationBonusEffectCoroutine(GuildBattleOccupationBonusesData bonusData) 
	{
		GuildBattleDetailPopup.Instance.Close();

		SoundEffect.PlaySE( SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.GuildBattleOccupation );

		Object prefab = null;
		if( bonusData.IsAllAllyOccupation ) {
			prefab = OccupationBonusAllGetEffectPrefab;
		} else if ( bonusData.IsAllEnemyOccupation ) {
			prefab = OccupationBonusAllLostEffectPrefab;
		} else {
			prefab = OccupationBonusEffectPrefab;
		}
		var go = Instantiate( prefab, Vector3.zero,Quaternion.identity ) as GameObject;
		// Passing false keeps the zero position as the local position under the
		// GuildBattleOccupationBonus child of the L3 layer.
		go.transform.SetParent( UILayer.L3Transform.FindChild("GuildBattleOccupationBonus"), false );
		Destroy(go, OCCUPATION_BONUS_EFFECT_DESTROY_TIME);

		yield return new WaitForSeconds( OCCUPATION_BONUS_EFFECT_TIME );

		SoundEffect.PlaySE( SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.GuildBattleOccupationBalls );

		// All three areas spawn at the same time; yielding on each handle waits until that area
		// has spawned all its balls, not until those balls arrive.
		var areaACoroutine = StartCoroutine( OccupationGPEffectCoroutine(GuildBattle.AreaType.A, bonusData.GetBonusType(GuildBattle.AreaType.A), bonusData.Base1 ) );
		var areaBCoroutine = StartCoroutine( OccupationGPEffectCoroutine(GuildBattle.AreaType.B, bonusData.GetBonusType(GuildBattle.AreaType.B), bonusData.Base2 ) );
		var areaCCoroutine = StartCoroutine( OccupationGPEffectCoroutine(GuildBattle.AreaType.C, bonusData.GetBonusType(GuildBattle.AreaType.C), bonusData.Base3 ) );

		yield return areaACoroutine;
		yield return areaBCoroutine;
		yield return areaCCoroutine;

		// The extra wait covers the last ball's 0.8s delay and 1.0s move plus a 0.1s margin, so
		// its OnComplete add runs before CorrectlyGPView resets the running values to the fetched
		// totals.
		yield return new WaitForSeconds( OCCUPATION_GP_EFFECT_MOVE_TIME + OCCUPATION_GP_EFFECT_MOVE_DELAY + 0.1f );

		UILayer.Header.CorrectlyGPView();
	}
	#endregion
	#region 非公開メソッド
	/// <summary>
	/// Setting c to null only clears the local copy; the list itself is emptied by Clear
	/// afterwards.
	/// </summary>
	private void StopGetGPEffects()
	{
		for(var i=0; i < gpEffectCoroutineList.Count; i++) {
			var c = gpEffectCoroutineList[i];
			if( c != null ) {
				StopCoroutine( c );
				c = null;
			}
		}
		gpEffectCoroutineList.Clear();
	}

	private IEnumerator GetGPEffectCoroutine( GuildBattle.AreaType areaType, int gp )
	{
		var waitInstruction = new WaitForSeconds( GET_GP_EFFECT_INTERVAL );
		// Integer division, so any remainder below 8 GP spawns no extra ball.
		var spurtCount = Mathf.Min(gp / GET_GP_EFFECT_CREATE_RATIO, GET_GP_EFFECT_CREATE_MAX);
		var hash = iTween.Hash(
			"scale", Vector3.zero,
			"time", GET_GP_EFFECT_SCALE_TIME,
			"delay", GET_GP_EFFECT_SCALE_DELAY
		);
		var basePosition = GP_EFFECT_SPURT_POSITION_LIST[ (int)areaType-1 ];

		// Balls spawn every 0.3s, so a full burst of 10 takes about 3s; they all use the Ally type
		// and so get the blue sprite.
		for( var i=0; i < spurtCount; i++ ) {
			var random = new Vector3(Random.Range( -GP_EFFECT_RANDOM_RATIO, GP_EFFECT_RANDOM_RATIO ), Random.Range( -GP_EFFECT_RANDOM_RATIO, GP_EFFECT_RANDOM_RATIO ));
			var position = random + basePosition;
			var go = CreateGPEffectPrefab( GuildBattle.OccupationBonusType.Ally, position );
			// One shared hash shrinks each ball to zero starting 0.7s after spawn over 1.0s, and
			// the object is destroyed at 2.0s.
			iTween.ScaleTo(go, hash);
			Destroy(go, GET_GP_EFFECT_DESTROY_TIME);
		    yield return waitInstruction;
		}
	}

	private IEnumerator OccupationGPEffectCoroutine(GuildBattle.AreaType areaType, GuildBattle.OccupationBonusType bonusType, int gp) 
	{
		var waitInstruction = new WaitForSeconds( OCCUPATION_GP_EFFECT_INTERVAL );
		var spurtCount = 0;
		// Neutral areas always get 6 balls; other types get gp / 8 capped at 10 with a floor of 1,
		// so even 3 GP shows one ball.
		if( bonusType == GuildBattle.OccupationBonusType.Neutral ) {
			spurtCount = OCCUPATION_GP_EFFECT_NEUTRAL;
		} else {
			spurtCount = Mathf.Max( Mathf.Min(gp / OCCUPATION_GP_EFFECT_CREATE_RATIO, OCCUPATION_GP_EFFECT_CREATE_MAX), 1 );
		}
		// Neutral keeps the zero target and the empty callback name; neither is used, because
		// neutral balls are never tweened.
		var targetPosition = Vector3.zero;
		if( bonusType == GuildBattle.OccupationBonusType.Ally ) {
			targetPosition = OCCUPATION_GP_EFFECT_MOVE_TARGET_POSITION_ALLY;
		} else if ( bonusType == GuildBattle.OccupationBonusType.Enemy ) {
			targetPosition = OCCUPATION_GP_EFFECT_MOVE_TARGET_POSITION_ENEMY;
		}

		var onCompleteFunc = string.Empty;
		if( bonusType == GuildBattle.OccupationBonusType.Ally ) {
			onCompleteFunc = "OnCompleteAllyGPMove";
		} else if ( bonusType == GuildBattle.OccupationBonusType.Enemy ) {
			onCompleteFunc = "OnCompleteEnemyGPMove";
		}

		// isLocal makes the target a local position under this object; iTween calls onComplete by
		// method name on this component's gameObject, so renaming the two handlers below breaks
		// the callback.
		var moveHash = iTween.Hash(
			"position", targetPosition,
			"time", OCCUPATION_GP_EFFECT_MOVE_TIME,
			"delay", OCCUPATION_GP_EFFECT_MOVE_DELAY,
			"easeType", OCCUPATION_GP_EFFECT_EASE_TYPE,
			"onComplete", onCompleteFunc,
			"onCompleteTarget", gameObject,
			"isLocal", true
		);

		var scaleHash = iTween.Hash(
			"scale", Vector3.zero,
			"delay", OCCUPATION_GP_EFFECT_SCALE_DELAY,
			"time", OCCUPATION_GP_EFFECT_SCALE_TIME
		);
			
		var basePosition = GP_EFFECT_SPURT_POSITION_LIST[ (int)areaType - 1 ];
		// Neutral balls scatter over the wider ±60 box.
		float ratio = ( bonusType == GuildBattle.OccupationBonusType.Neutral ) ? GP_EFFECT_NEUTRAL_RANDOM_RATIO : GP_EFFECT_RANDOM_RATIO;
		// Balls spawn every 0.05s, so 10 balls take about 0.5s; neutral balls stay still and only
		// disappear when destroyed at 2.0s.
		for( var i=0; i < spurtCount; i++ ) {
		    var random = new Vector3(Random.Range( -ratio, ratio ), Random.Range( -ratio, ratio ));
		    var position = random + basePosition;
		    var go = CreateGPEffectPrefab( bonusType, position );
		    if( bonusType != GuildBattle.OccupationBonusType.Neutral ) {
		    	iTween.MoveTo( go, moveHash );
		    	iTween.ScaleTo(go, scaleHash);
		    }
		    Destroy(go, OCCUPATION_GP_EFFECT_DESTROY_TIME);
		    yield return waitInstruction;
		}
	}

	/// <summary>
	/// Each arriving ally ball adds 8 to the header's running ally value, so the shown total rises
	/// in steps of 8. Example: 50 GP makes 6 balls worth 48, and CorrectlyGPView settles the
	/// difference later.
	/// </summary>
	private void OnCompleteAllyGPMove() {
		UILayer.Header.AddGPByOccupationBonus( OCCUPATION_GP_EFFECT_CREATE_RATIO, 0 );
	}

	private void OnCompleteEnemyGPMove() {
		UILayer.Header.AddGPByOccupationBonus( 0, OCCUPATION_GP_EFFECT_CREATE_RATIO );
	}

	/// <summary>
	/// Non-neutral balls pick the left or right prefab at random, while neutral balls use the
	/// middle one. Instantiating at a world position and then parenting with false turns that
	/// position into a local offset under this object.
	/// </summary>
	private GameObject CreateGPEffectPrefab( GuildBattle.OccupationBonusType bonusType, Vector3 position )
	{
		Object prefab = null;
		if( bonusType != GuildBattle.OccupationBonusType.Neutral ) {
			var idx = Random.Range(0, GpEffectPrefabList.Count);
			prefab = GpEffectPrefabList[idx];	
		} else {
			prefab = NeutralGpEffectPrefab;
		}
		var go = Instantiate( prefab, position, Quaternion.identity ) as GameObject;
		go.transform.SetParent( transform, false );
		var sprite = go.GetComponentInChildren<UISprite>();
		// Neutral balls keep whatever sprite their prefab has.
		switch( bonusType ) {
		case GuildBattle.OccupationBonusType.Ally:
			sprite.spriteName = ALLY_GP_EFFECT_SPRITE_NAME;
			break;
		case GuildBattle.OccupationBonusType.Enemy:
			sprite.spriteName = ENEMY_GP_EFFECT_SPRITE_NAME;
			break;
		}
		return go;
	}
	#endregion
}
