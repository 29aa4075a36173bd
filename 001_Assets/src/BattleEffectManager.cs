using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;


/// <summary>
/// バトルエフェクト管理オブジェクト.
/// </summary>
public class BattleEffectManager : SingletonMonoBehaviour<BattleEffectManager> {

	// 変数 =============================================.
	[SerializeField] private Transform effectTransform;

	private Transform l4Transform;
	private GameObject trailEffectPrefab;
	private Dictionary<string, GameObject> effectPrefabMap = new Dictionary<string, GameObject>();

	// 定数 =============================================.
	/// <summary>エフェクトリソースのパス.</summary>
	private static readonly string EFFECT_PATH_FORMAT = "Common/Effects/Prefab/{0}";
	private static readonly string CHAIN_PATH = "Battle/Prefabs/UI/Chain";
	private static readonly string COMBO_PATH = "Battle/Prefabs/UI/Combo";
	private static readonly string TRAIL_PATH = "Battle/Prefabs/UI/TrailRendererTest";

	/// <summary>エフェクトの表示設定.</summary>
	public static readonly Dictionary<EffectType, EffectInfo> EFFECT_INFO_MAP = new Dictionary<EffectType, EffectInfo>() {
		{EffectType.Attack, new EffectInfo("Attack")},
		{EffectType.Paralysis, new EffectInfo("paralysis")},
		{EffectType.Poison, new EffectInfo("poison")},
		{EffectType.Water, new EffectInfo("Water1")},
		{EffectType.Wood, new EffectInfo("Wood1")},
		{EffectType.Fire, new EffectInfo("Fire1")},
		{EffectType.Light, new EffectInfo("Light1")},
		{EffectType.Dark, new EffectInfo("Dark1")},
		{EffectType.Cure, new EffectInfo("Cure")},
		{EffectType.Sleep, new EffectInfo("sleep")},
		{EffectType.Blind, new EffectInfo("Darkness")},
		{EffectType.BuffAttack, new EffectInfo("Buff")},
		{EffectType.BuffHeal, new EffectInfo("Buff")},
		{EffectType.BuffDefense, new EffectInfo("Buff")},
		{EffectType.BuffSpeed, new EffectInfo("Buff")},
		{EffectType.DebuffAttack, new EffectInfo("Debuff")},
		{EffectType.DebuffHeal, new EffectInfo("Debuff")},
		{EffectType.DebuffDefense, new EffectInfo("Debuff")},
		{EffectType.DebuffSpeed, new EffectInfo("Debuff")},
		{EffectType.Chain, new EffectInfo("UnitChain")},
		{EffectType.UnitChain, new EffectInfo("UnitChain")},
		{EffectType.UnitChainSuccess, new EffectInfo("UnitChainSuccess")},
		{EffectType.UnitChainFail, new EffectInfo("UnitChainBreak")},
		{EffectType.SubUnitChain, new EffectInfo("SubUnitChain")},
		{EffectType.SubUnitChainSuccess, new EffectInfo("SubUnitChainSuccess")},
		{EffectType.SkillCharge, new EffectInfo("SkillCharge")},
		{EffectType.RealmBonus, new EffectInfo("RealmBonusEffect")},
		{EffectType.GuardMiss, new EffectInfo("GuardMiss")},
		{EffectType.GuardGood, new EffectInfo("GuardGood")},
		{EffectType.GuardPerfect, new EffectInfo("GuardPerfect")},
		{EffectType.GuardPerfect2, new EffectInfo("GuardPerfect")},
		{EffectType.GuardPerfect3, new EffectInfo("GuardAllPerfect")},
		{EffectType.Angry, new EffectInfo("angry")},
		{EffectType.AuraUnder01, new EffectInfo("aura_under01")},
		{EffectType.Aura03, new EffectInfo("aura03")},
		{EffectType.BuffCritical, new EffectInfo("Buff")},
		{EffectType.DebuffCritical, new EffectInfo("Debuff")},
		{EffectType.Guts, new EffectInfo("Guts")},
		{EffectType.Revenge, new EffectInfo("Revenge")},
		{EffectType.Revive, new EffectInfo("Revive")},
		{EffectType.SkillDown, new EffectInfo("SkillDown")},
		{EffectType.Quick, new EffectInfo("WaitUp")},
		{EffectType.Delay, new EffectInfo("WaitDown")},
		{EffectType.Seal, new EffectInfo("Seal")},
		{EffectType.Dispel, new EffectInfo("Debuff")},
	};

	/// <summary>状態異常のエフェクト.</summary>
	private static readonly Dictionary<AilmentSeries, EffectType> AILMENT_EFFECT_MAP = new Dictionary<AilmentSeries, EffectType>()
	{
		{AilmentSeries.Poison, EffectType.Poison},
		{AilmentSeries.Paralyze, EffectType.Paralysis},
		{AilmentSeries.Sleep, EffectType.Sleep},
		{AilmentSeries.Seal, EffectType.Seal},
		{AilmentSeries.Blind, EffectType.Blind},
		{AilmentSeries.BuffHp, EffectType.BuffHeal},
		{AilmentSeries.BuffAttack, EffectType.BuffAttack},
		{AilmentSeries.BuffDefense, EffectType.BuffDefense},
		{AilmentSeries.BuffCritical, EffectType.BuffCritical},
		{AilmentSeries.DebuffHp, EffectType.DebuffHeal},
		{AilmentSeries.DebuffAttack, EffectType.DebuffAttack},
		{AilmentSeries.DebuffDefense, EffectType.DebuffDefense},
		{AilmentSeries.DebuffCritical, EffectType.DebuffCritical},
	};

	// プロパティ =====================================
	public Transform EffectRootTransform
	{
		get { return this.effectTransform; }
	}

	// Unity組み込みメソッド =============================
	void Awake()
	{
		if (this.effectTransform == null) {
            this.effectTransform = GameObject.Find("BattleRoot/Game").transform;
        }

		this.l4Transform = GameObject.Find("Battle/L4").transform;
	}

	// 公開メソッド ==============================================.
	/// <summary>
	/// エフェクトを表示する.
	/// </summary>
	/// <param name="effectName">Effect name.</param>
	/// <param name="character">Character.</param>
	/// <param name="isRequired">Is required.</param>
	public GameObject ShowEffect(string effectName, CharacterModel character, bool isRequired)
	{
		// エフェクトオフ時は表示しない
		if (UserService.Instance.Player.Configuration.ReduceEffect && !isRequired) {
			return null;
		}

		GameObject effectObject = this.Get(this.effectTransform, effectName);
	    if (effectObject == null) {
		    return null;
	    }

	    BattleEffect battleEffect = effectObject.GetComponent<BattleEffect>();
	    if (battleEffect != null) {
			// キャラクターの位置に配置
			effectObject.transform.position = this.GetCharacterPostion(character, battleEffect.SpawnPosition);
            // 再生開始
            battleEffect.Play();
	    }

	    return effectObject;
	}

	public GameObject ShowEffect(EffectType type, CharacterModel character)
	{
        bool required = true;

        return this.ShowEffect(type, character, required);
	}

	public GameObject ShowEffect(EffectType type, CharacterModel character, bool isRequired)
	{
		if (!EFFECT_INFO_MAP.ContainsKey(type)) {
			return null;
		}

		return this.ShowEffect(EFFECT_INFO_MAP[type].FileName, character, isRequired);
	}

	private GameObject ShowEffect(string effectName, Vector3 position)
	{
		GameObject effectObject = this.Get(this.effectTransform, effectName);
	    if (effectObject == null) {
		    return null;
	    }

	    BattleEffect battleEffect = effectObject.GetComponent<BattleEffect>();
	    if (battleEffect != null) {
			// 指定位置に配置
			effectObject.transform.position = position;
            // 再生開始
            battleEffect.Play();
	    }

	    return effectObject;
	}

	public GameObject ShowEffect(EffectType type, Vector3 position)
	{
		if (!EFFECT_INFO_MAP.ContainsKey(type)) {
			return null;
		}

		return this.ShowEffect(EFFECT_INFO_MAP[type].FileName, position);
	}

	public GameObject ShowEffectOnUI(string effectName, Vector3 position)
	{
        bool isLocal = true;

        return this.ShowEffectOnUI(effectName, position, isLocal);
	}

	public GameObject ShowEffectOnUI(string effectName, Vector3 position, bool isLocal)
	{
		GameObject effectObject = this.Get(this.l4Transform, effectName);
	    if (effectObject == null) {
		    return null;
	    }

	    BattleEffect battleEffect = effectObject.GetComponent<BattleEffect>();
	    if (battleEffect != null) {
			// 指定位置に配置
			if (isLocal) {
                effectObject.transform.localPosition = position;
            } else {
                effectObject.transform.position = position;
            }
            // 再生開始
            battleEffect.Play();
	    }

	    return effectObject;
	}

	public GameObject ShowEffectOnUI(EffectType type, Vector3 position, bool isLocal)
	{
		if (!EFFECT_INFO_MAP.ContainsKey(type)) {
			return null;
		}

		return this.ShowEffectOnUI(EFFECT_INFO_MAP[type].FileName, position, isLocal);
	}

	public IObservable<UniRx.Unit> PlayTrailAnimation(float time, Vector3 from, Vector3 to)
	{
		return Observable.Create<UniRx.Unit>(observer => 
		{
			GameObject trailTemplate = Resources.Load<GameObject>(TRAIL_PATH);
			GameObject trailObject = SingletonMonoBehaviour<ObjectPoolService>.Instance.GetGameObject(trailTemplate, this.l4Transform);
			trailObject.transform.position = from;

			Hashtable hash = iTween.Hash(
				"time", time, 
				"easetype", "easeOutSine", 
				"position", to
			);

			return ObservableITween.MoveTo(trailObject, hash).Subscribe(_ =>
			{
			}, () => 
			{
				this.Release(trailObject);
				observer.OnNext(UniRx.Unit.Default);
				observer.OnCompleted();
			});
		});
	}

	// プライベートメソッド ==============================================.
	/// <summary>
	/// エフェクトを取得する.
	/// </summary>
	/// <param name="effectName">Effect name.</param>
	private GameObject Get(Transform parentTransform, string effectName)
	{
		string path = string.Format(EFFECT_PATH_FORMAT, effectName);

		if (!effectPrefabMap.ContainsKey(path))
		{
			effectPrefabMap[path] = SingletonMonoBehaviour<ResourceService>.Instance.Load<GameObject>(path);
		}

		GameObject obj = effectPrefabMap[path];
	    if (obj == null) {
		    return null;
	    }

	    GameObject effectObj = SingletonMonoBehaviour<ObjectPoolService>.Instance.GetGameObject(obj, parentTransform);
	    if (effectObj == null) {
		    return null;
	    }

		int layer = parentTransform.gameObject.layer;
		if (effectObj.layer != layer) {
			effectObj.transform.ChangeLayerForceRecursively(layer);
		}

	    effectObj.name = effectName;
	    return effectObj;
	}



	private void Release(GameObject effectObject)
	{
		SingletonMonoBehaviour<ObjectPoolService>.Instance.ReleaseGameObject(effectObject);
	}

	private string GetFileName(string path)
	{
		char[] separator = new[] {'/'};
		string[] tokens = path.Split(separator);
		return tokens[tokens.Length - 1];
	}

	private Vector3 GetCharacterPostion(CharacterModel character, EffectPosition effectPosition)
	{
		switch (effectPosition) {
		case EffectPosition.Bottom:
		case EffectPosition.ContainerBottom:
			return character.transform.position;
	    case EffectPosition.Center:
		default:
			return character.ContainerCenterPosition;
		}
	}


	// 状態異常のエフェクトを取得.
	public static EffectType GetAilmentEffect(AilmentSeries ailmentSeries)
	{
		if (!AILMENT_EFFECT_MAP.ContainsKey(ailmentSeries)) {
			return EffectType.None;
		}

		return AILMENT_EFFECT_MAP[ailmentSeries];
	}

	public void WillFetchAssetBundle()
	{
		foreach (EffectInfo info in EFFECT_INFO_MAP.Values) {
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(info.AssetPath, 0, false);
		}
	}

	// クラス定義 =========================================
	public class EffectInfo {
		public string FileName
		{
			get; private set;
		}

		public EffectInfo(string fileName)
		{
			this.FileName = fileName;
		}

		public string AssetPath
		{
			get
			{
				return string.Format(BattleEffectManager.EFFECT_PATH_FORMAT, FileName);
			}
		}
	}
}
