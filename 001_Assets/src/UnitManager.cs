/*
 * Spawns, places, tracks and removes the on-screen actors for both sides of a battle, and chooses
 * action targets. Prepare creates the two ActorParty objects that SpawnHero and SpawnMonster add
 * to, so it runs before any spawn. Each spawn also registers the actor in an id lookup and in a
 * draw-order list. LateUpdate re-sorts that list every frame by screen height and acting state,
 * then writes each actor's index as its sorting order. Tearing down a party removes its actors
 * from both collections, destroys their objects and leaves the party null until it is recreated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

public class UnitManager : BattleMonoBehaviour
{
	/// <summary>
	/// Hero slot local positions keyed by PositionId: ids 1-9 form a column at x = -110 and ids
	/// 10-18 a column at about x = -230, with y stepping down about 48 per slot and z decreasing on
	/// each lower slot; an id not in the map makes the indexer throw KeyNotFoundException.
	/// </summary>
	public static readonly Dictionary<int, Vector3> HERO_POSITION_MAP = new Dictionary<int, Vector3> {
		{ 1,  new Vector3(-110, 193, -0.05f) },
		{ 10, new Vector3(-230, 243, -0) },
		{ 2,  new Vector3(-110, 145, -0.15f) },
		{ 11, new Vector3(-230.2f, 195, -0.1f) },
		{ 3,  new Vector3(-110, 97, -0.25f) },
		{ 12, new Vector3(-230.6f, 147, -0.2f) },
		{ 4,  new Vector3(-110, 50, -0.35f) },
		{ 13, new Vector3(-231.4f, 99, -0.3f) },
		{ 5,  new Vector3(-110, 2, -0.45f) },
		{ 14, new Vector3(-232.5f, 51, -0.4f) },
		{ 6,  new Vector3(-110, -46, -0.55f) },
		{ 15, new Vector3(-233.9f, 3, -0.5f) },
		{ 7,  new Vector3(-110, -94, -0.65f) },
		{ 16, new Vector3(-235.6f, -45, -0.6f) },
		{ 8,  new Vector3(-110, -142, -0.75f) },
		{ 17, new Vector3(-237.7f, -93, -0.7f) },
		{ 9,  new Vector3(-110, -190, -0.85f) },
		{ 18, new Vector3(-240, -141, -0.8f) },
	};

	/// <summary>
	/// Monster slot positions keyed by PositionId on the right side, plus two extra slots, 19 and
	/// 20; every monster z lies below -0.85, the lowest hero z.
	/// </summary>
	public static readonly Dictionary<int, Vector3> MONSTER_POSITION_MAP = new Dictionary<int, Vector3> {
		{ 1,  new Vector3(120, 243, -1.1f) },
		{ 10, new Vector3(220, 243, -1.0f) },
		{ 2,  new Vector3(120, 195, -1.3f) },
		{ 11, new Vector3(220.2f, 195, -1.2f) },
		{ 3,  new Vector3(120, 147, -1.5f) },
		{ 12, new Vector3(220.6f, 147, -1.4f) },
		{ 4,  new Vector3(120, 99, -1.7f) },
		{ 13, new Vector3(221.4f, 99, -1.6f) },
		{ 5,  new Vector3(120, 51, -1.9f) },
		{ 14, new Vector3(222.5f, 51, -1.8f) },
		{ 6,  new Vector3(120, 3, -2.1f) },
		{ 15, new Vector3(223.9f, 3, -2.0f) },
		{ 7,  new Vector3(120, -45, -2.3f) },
		{ 16, new Vector3(225.6f, -45, -2.2f) },
		{ 8,  new Vector3(120, -93, -2.5f) },
		{ 17, new Vector3(227.7f, -93, -2.4f) },
		{ 9,  new Vector3(120, -141, -2.7f) },
		{ 18, new Vector3(230, -141, -2.6f) },
		{ 19, new Vector3(190, -20, -2) },
		{ 20, new Vector3(190, -93, -2.4f) },
	};
	public static readonly Vector3 CENTER_POSITION = new Vector3(0f, -20f, 0f);
	/// <summary>
	/// Static initializers run in textual order, so HERO_POSITION_MAP is already filled here; this
	/// gives 243 (slot 10), and the next line gives -190 (slot 9).
	/// </summary>
	public static readonly float POSITION_TOP_Y = HERO_POSITION_MAP.Values.Select(v => v.y).Max();
	public static readonly float POSITION_BOTTON_Y = HERO_POSITION_MAP.Values.Select(v => v.y).Min();

	/// <summary>
	/// Reads the UnitManager held by the BattleManager singleton on every access, so this component
	/// never stores a static reference to itself.
	/// </summary>
	public static UnitManager Instance { get { return SingletonMonoBehaviour<BattleManager>.Instance.UnitManager; } }

	[SerializeField]
	public GameObject unitPrefab;

	/// <summary>
	/// Lookup by UniqueId; Dictionary.Add throws on a duplicate id, so two units sharing an id
	/// cannot both be spawned.
	/// </summary>
	private Dictionary<int, UnitActor> actorMap = new Dictionary<int, UnitActor>();
	/// <summary>
	/// Every spawned actor in draw order; LateUpdate reorders this list in place, and UnitActors
	/// returns this same list.
	/// </summary>
	private List<UnitActor> sortedActorList = new List<UnitActor>();
	

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Prepare()
	{
		// Only the collections are cleared here; actors still in the scene from an earlier battle
		// stay there untracked unless Teardown ran first.
		actorMap.Clear();
		sortedActorList.Clear();

		//	パーティー作り直し
		HeroParty = new ActorParty();
		// Both spawn methods add to these parties, so spawning before Prepare would hit a null
		// party.
		MonsterParty = new ActorParty();
	}


	public void Teardown()
	{
		TeardownMonsterParty();
		TeardownHeroParty();

		// Party teardowns already removed their own actors; these clears empty anything left in
		// the two collections.
		actorMap.Clear();
		sortedActorList.Clear();
	}
	

	private GameObject heroListObject;
	public GameObject HeroListObject {
		get {
			// The scene search by path result is cached once found; when GameObject.Find returns
			// null, the search repeats on the next access.
			return heroListObject ?? (heroListObject = GameObject.Find("UnitManager/Hero"));
		}
	}

	private GameObject monsterListObject;
	public GameObject MonsterListObject
	{
		get
		{
			return monsterListObject ?? (monsterListObject = GameObject.Find("UnitManager/Monster"));
		}
	}

	public ActorParty HeroParty { get; private set; }

	public ActorParty MonsterParty { get; private set; }
	
	public void SpawnHeroParty(BattleParty party)
	{
		//	パーティーへユニットを追加
		for (var i = 0; i < party.Count; ++i)
		{
			BattleUnit unit = party.Units[i];
			if (unit.IsDummy) continue;
            // The slot number is the party index plus one, so dummies leave gaps: a dummy at index
            // 1 gives the real units the names 1 and 3.
            SpawnHero(i + 1, unit);
		}
		// The skill menu gets the whole party, dummies included, after every hero is spawned.
		UILayer.SkillMenu.RegisterParty(party);
	}

	/// <summary>
	/// index only names the object and goes to the actor; the on-screen slot comes from
	/// unit.PositionId, so the two can differ.
	/// </summary>
	public HeroActor SpawnHero(int index, BattleUnit unit)
	{

		var go = Instantiate(unitPrefab) as GameObject;
		go.name = index.ToString();
		go.layer = gameObject.layer;
		// Because SetParent below passes worldPositionStays false, this value is kept as a local
		// position under the hero container.
		go.transform.localPosition = HERO_POSITION_MAP[unit.PositionId];
		go.transform.localScale = Vector3.one;
		go.transform.localRotation = Quaternion.identity;
		go.transform.SetParent(HeroListObject.transform, false);

		var model = go.AddMissingComponent<CharacterModel>();
		model.Prepare(unit, gameObject);
		model.Animation.SetTargetCamera(BattleManager.BattleCamera.unitCamera);

		var actor = go.AddMissingComponent<HeroActor>();
		actor.Prepare(unit as BattleHeroUnit, index);

		go.AddMissingComponent<PlayerUnitTask>();

		// The unit is bound only after the model and actor are prepared; the actor then goes into
		// the party, the id lookup and the draw list.
		unit.BindComponent(actor);

		// 管理用パーティーへ追加
		HeroParty.Add(actor);

		actorMap.Add(actor.UniqueId, actor);

		sortedActorList.Add(actor);

		actor.UpdateUnitStateImmediate();

		return actor;
	}

	public void SpawnMonsterParty(BattleParty party)
	{
		//  戦場の敵の配置位置をオフセットしちゃう
		var offset = new Vector3(Battle.EnemyOffset, 1, 1);
		MonsterListObject.transform.position = offset;

		for (var i = 0; i < party.Count; ++i)
		{
			BattleUnit unit = party.Units[i];
			if (unit.IsDummy) continue;
			SpawnMonster(i + 1, unit);
		}
	}

	/// <summary>
	/// Same steps as SpawnHero with the monster map, container and EnemyUnitTask; the `as` cast
	/// yields null if the unit is not a BattleMonsterUnit.
	/// </summary>
	public MonsterActor SpawnMonster(int index, BattleUnit unit)
	{
		var go = Instantiate(unitPrefab) as GameObject;
		go.name = index.ToString();
		go.layer = gameObject.layer;
		go.transform.localPosition = MONSTER_POSITION_MAP[unit.PositionId];
		go.transform.localScale = Vector3.one;
		go.transform.localRotation = Quaternion.identity;
		go.transform.SetParent(MonsterListObject.transform, false);

		var model = go.AddMissingComponent<CharacterModel>();
		model.Prepare(unit, gameObject);
		model.Animation.SetTargetCamera(BattleManager.BattleCamera.unitCamera);

		var actor = go.AddMissingComponent<MonsterActor>();
		actor.Prepare(unit as BattleMonsterUnit, index);

		go.AddMissingComponent<EnemyUnitTask>();

		unit.BindComponent(actor);

		//	管理用パーティーへ追加
		MonsterParty.Add(actor);

		actorMap.Add(actor.UniqueId, actor);

		sortedActorList.Add(actor);
		
		actor.UpdateUnitStateImmediate();

		return actor;
	}

	public void InitializeUnitMotion()
	{
		// Only live units are touched: heroes start running, monsters idle, and markers are hidden
		// on both sides.
		foreach (UnitActor actor in HeroParty.LiveUnits)
		{
			actor.Animation.Run();
			actor.Marker.HideAll();
		}

		//	エネミー
		foreach (var actor in MonsterParty.LiveUnits)
		{
			actor.Animation.Idle();
			actor.Marker.HideAll();
		}
	}

	public void TeardownWave()
	{
		// Only the monster side is replaced between waves; the party is recreated empty so the
		// next SpawnMonsterParty has something to add to.
		TeardownMonsterParty();

		//	パーティー作り直し
		MonsterParty = new ActorParty();
	}

	public void TeardownHeroParty()
	{
		// The null check lets teardown run twice or before Prepare; HeroParty then stays null
		// until Prepare runs again.
		if (HeroParty != null)
		{
			//	キャラのモデル削除
			foreach (var actor in HeroParty.Units)
			{
				actorMap.Remove(actor.UniqueId);
				sortedActorList.Remove(actor);

				// DestroyImmediate removes the object in the same frame, so the removed actor is
				// already gone by the next LateUpdate sort.
				UnityEngine.Object.DestroyImmediate(actor.gameObject); 
			}
		}
		HeroParty = null;
	}

	public void TeardownMonsterParty()
	{
		if (MonsterParty != null)
		{
			//	キャラのモデル削除
			foreach (var actor in MonsterParty.Units)
			{
				actorMap.Remove(actor.UniqueId);
				sortedActorList.Remove(actor);
				DestroyImmediate(actor.gameObject);
			}
		}
		
		MonsterParty = null;
	}

	public void Lock()
	{
		// GetComponentsInChildren skips inactive objects, so units inactive at lock time keep
		// their own collider state.
		SetColliderEnable(false);
	}

	public void UnLock()
	{
		SetColliderEnable(true);
	}

	public void ResetTargetLock()
	{
		foreach (var unit in Battle.CharacterUnits)
		{
			unit.ResetTargetLock();
		}
	}

	private void SetColliderEnable(bool enabled)
	{
		foreach (var component in GetComponentsInChildren<Collider2D>())
		{
			component.enabled = enabled;
		}
	}

	public void ShowHeroGauge()
	{
		ShowUnitGauge(HeroParty.LiveUnits);
	}

	public void HideHeroGauge()
	{
		HideUnitGauge(HeroParty.LiveUnits);
	}

	public void ShowMonsterGauge()
	{
		ShowUnitGauge(MonsterParty.LiveUnits);
	}

	public void HideMonsterGauge()
	{
		HideUnitGauge(MonsterParty.LiveUnits);
	}

	/// <summary>
	/// Gauge helpers act only on the live units passed in, so dead units keep whatever gauge state
	/// they had.
	/// </summary>
	private void ShowUnitGauge(IEnumerable<UnitActor> actors)
	{
		foreach (var actor in actors)
		{
			actor.Marker.ShowGauge();
		}
	}

	private void HideUnitGauge(IEnumerable<UnitActor> actors)
	{
		foreach (var actor in actors)
		{
			actor.Marker.HideGauge();
		}
	}
	
	//	hp入れ直してる処理
	public void AdjustUnitGauge()
	{
		// Battle.LiveUnits covers both sides; each unit's displayed HP is refreshed and its
		// animation is set back to idle.
		foreach (var unit in Battle.LiveUnits)
		{
			unit.RefreshClientHp();

			unit.Animation.Idle();
		}
	}

	public void SetAilmentIconVisible(bool isVisible)
	{
		// Showing icons and markers covers live actors only, while HideMarker walks every tracked
		// actor, so dead units are hidden but not shown again.
		foreach (var unitActor in UnitActors().LiveUnits())
		{
			if (isVisible)
				unitActor.Marker.ShowAilmentIcon();
			else
				unitActor.Marker.HideAilmentIcon();
		}
	}
	
	public void ShowMarker(bool isForce = false)
	{
		foreach (var unitActor in UnitActors().LiveUnits())
		{
			unitActor.Marker.ShowAll(isForce);
		}
	}

	public void HideMarker(bool isForce = false)
	{
		//	すべてのユニットを非表示
		foreach (var unitActor in UnitActors())
		{
			unitActor.Marker.HideAll(isForce);
		}
	}

	public void FadeOutUnitsWhenSkillCutIn(UnitActor sourceActor, List<UnitActor> targetActorList)
	{
		// targetActorList is searched with Contains for every actor, so it must not be null.
		foreach (var unitActor in UnitActors())
		{
			// 発動者or対象者or行動中の場合は詠唱中でも暗転を停止する
			if (unitActor == sourceActor || targetActorList.Contains(unitActor) || unitActor.Unit.IsDoing)
				unitActor.OnFadeOut(true);
			else
				unitActor.OnFadeOut(false);
				
				
			// Faded actors go to the back layer only while the unit fader is fading; actors not
			// faded always move to the front.
			if (unitActor.IsFadeOut)
			{
				if (GameLayer.UnitFader.IsFade)
					unitActor.MoveBackLayer();
			}
			else
				unitActor.MoveFrontLayer();
		}
	}

	public void FadeInUnitsWhenSkillCutIn()
	{
		foreach (var unitActor in this.UnitActors())
		{
			// IsFadeOut is read after OnFadeIn, so any actor whose flag is clear by then returns
			// to the front layer.
			unitActor.OnFadeIn();

			if (!unitActor.IsFadeOut)
				unitActor.MoveFrontLayer();
		}
	}

	/// <summary>
	/// The internal list itself is returned, so a spawn or teardown during a caller's foreach over
	/// it makes that loop throw.
	/// </summary>
	public List<UnitActor> UnitActors()
	{
		return sortedActorList;
	}

	public UnitActor GetUnitActor(int uniqueId)
	{
		// Null comes back for the null-unit id and for any id not spawned here, such as one
		// removed by a party teardown.
		if (uniqueId == BattleUnit.NULL_UNIT_ID) return null;
		if (!actorMap.ContainsKey(uniqueId)) return null;

		return actorMap[uniqueId];
	}

	public BattleUnit GetUnit(int uniqueId)
	{
		var actor = GetUnitActor(uniqueId);
		return actor == null ? null : actor.Unit;
	}

	private static T[] WrapToArray<T>(T source)
	{
		return new[] {source};
	}

	public BattleParty GetAllyParty(BattleUnit unit)
	{
		return Battle.GetAllyParty(unit);
	}

	public BattleParty GetEnemyParty(BattleUnit unit)
	{
		return Battle.GetEnemyParty(unit);
	}

	//	味方を取ってきてる
	public IEnumerable<BattleUnit> GetAllyTargetUnits(BattleUnit unit)
	{
		// Ally targets come from LiveUnits, while enemy targets below come from WillLiveUnits, a
		// different filter of the enemy party.
		return Battle.GetAllyParty(unit).LiveUnits;
	}

	//	敵を取ってきてる
	public IEnumerable<BattleUnit> GetEnemyTargetUnits(BattleUnit unit)
	{
		return Battle.GetEnemyParty(unit).WillLiveUnits;
	}

	public IEnumerable<BattleUnit> GetSkillTargets(
		BattleUnit unit,
		BattleUnit mainTargetUnit,
		UnitTargetType targetType,
		BattleParamKeyMap param)
	{
		// This, SelectSphereTargets and SelectTargets share the SampleFirst selector; the other
		// two pass a null param, so they suit only target types that don't read param.
		return SelectActionTargets(unit, mainTargetUnit, targetType, param,
			units => units.SampleFirst());
	}

	public IEnumerable<BattleUnit> SelectEnemyActionTargets(BattleUnit unit, UnitTargetType targetType, BattleParamKeyMap param)
	{
		// Enemy AI picks single enemy targets by hate instead of SampleFirst.
		return SelectActionTargets(unit, null, targetType, param, ChoiceByHateValue);
	}

	public IEnumerable<BattleUnit> SelectSphereTargets(BattleUnit sourceUnit, UnitTargetType targetType)
	{

		return SelectActionTargets(sourceUnit, null, targetType, null, units => units.SampleFirst());
	}

	public IEnumerable<BattleUnit> SelectTargets(BattleUnit sourceUnit, UnitTargetType targetType)
	{

		return SelectActionTargets(sourceUnit, null, targetType, null, units => units.SampleFirst());
	}

	/// <summary>
	/// 対象に取られる単体、全体の対象をランダム
	/// </summary>
	public IEnumerable<BattleUnit> SelectActionTargets(
		BattleUnit unit,
		BattleUnit mainTargetUnit,
		UnitTargetType targetType,
		BattleParamKeyMap param,
		Func<IEnumerable<BattleUnit>, BattleUnit> singleSelecter)
	{
		// Single types return a one-element array that may hold null, group types return the
		// filtered sequence, and any type not listed returns null.
		switch (targetType)
		{
			case UnitTargetType.Oneself:
				return WrapToArray(unit);
			case UnitTargetType.AllySingle:
				// An injured ally is preferred; only when every ally is at full HP does the
				// selector choose.
				return WrapToArray(ChoiceWeakUnit(GetAllyTargetUnits(unit), singleSelecter));
			case UnitTargetType.AllyAll:
				return GetAllyTargetUnits(unit);
			case UnitTargetType.AllyAttribute:
				return GetAllyTargetUnits(unit).SelectByAttribute(param.TargetAttributeId);
			case UnitTargetType.AllyRealm:
				return GetAllyTargetUnits(unit).SelectByRealm(param.TargetRealmId);
			case UnitTargetType.AllyJobType:
				return GetAllyTargetUnits(unit).SelectByJobType(param.TargetUnittypeId);
			case UnitTargetType.EnemySingle:
				// 行動したユニットが誰かを対象にしたスキルを発動している場合はそのユニットを取る
				// 	対象のユニットが死んでいた場合は取り直しになる（マネージャー側で）
				if (mainTargetUnit != null)
					return WrapToArray(mainTargetUnit);
				// With no main target, the selector picks from the enemy party's WillLiveUnits.
				return WrapToArray(singleSelecter(GetEnemyTargetUnits(unit)));
			case UnitTargetType.EnemyAll:
				return GetEnemyTargetUnits(unit);
			case UnitTargetType.EnemyAttribute:
				return GetEnemyTargetUnits(unit).SelectByAttribute(param.TargetAttributeId);
			case UnitTargetType.EnemyRealm:
				return GetEnemyTargetUnits(unit).SelectByRealm(param.TargetRealmId);
			case UnitTargetType.EnemyJobType:
				return GetEnemyTargetUnits(unit).SelectByJobType(param.TargetUnittypeId);
			default:
				return null;
		}
	}
	
	// もっとも体力の少ないユニットを選択する(ヘイト対応)
	public static BattleUnit ChoiceWeakUnit(IEnumerable<BattleUnit> units, Func<IEnumerable<BattleUnit>, BattleUnit> defaultSelecter)
	{
		// Example: HP rates 1.0, 0.4 and 0.7 pick the 0.4 unit; if the lowest rate is 1.0, every
		// unit is at full HP and defaultSelecter chooses.
		var weak = units.MinBy(unit => unit.CurrentHpRate);
		if (weak.CurrentHpRate < 1.0f) return weak;
		return defaultSelecter(units);
	}


	/// <summary>
	/// ユニット内のヘイト値の総和より重み付けを計算して抽選する
	/// </summary>
	public static BattleUnit ChoiceByHateValue(IEnumerable<BattleUnit> units)
	{
		// A zero hate total leaves nothing to weight, so a shuffle gives each unit an equal
		// chance; an empty sequence makes First throw.
		if (units.Sum(u => u.CurrentHate) == 0)
			return units.Shuffle().First();
		return units.Dice(x => x.CurrentHate);
	}



	public static Vector3 GetWorldOriginalPosition(Unit unit, Transform parentTransform)
	{
		Vector3 position = Vector3.zero;

		if (unit.Type == UnitType.Hero)
		{
			position = HERO_POSITION_MAP[unit.PositionId];
		}
		else
		{
			position = MONSTER_POSITION_MAP[unit.PositionId];
		}

		// Any non-hero type uses the monster map; the parent must be the matching container, since
		// the monster container carries a world offset.
		return parentTransform.transform.TransformPoint(position);
	}

	/// <summary>
	/// 自機を再生させる。
	/// HP回復、死亡解除、行動ゲージを0.0fに設定する
	/// </summary>
	public IObservable<UniRx.Unit> ReviveHeros()
	{
		// Nothing runs until subscription, and the work repeats for each subscriber: every actor
		// in HeroParty.Units is restored and animated, then a 2-second Timer emits one Unit and
		// completes through the observer.
		return UniRx.Observable.Create<UniRx.Unit>(observer =>
										  {
											  HeroParty.Units.ForEach(actor =>
											  {
												  var unit = actor.Unit;
												  unit.RefreshClientHp();
												  unit.RaiseSpEvent(unit.CurrentSp);
												  unit.RaiseUpdateAilmentsEvent();
												  unit.ChangeStateForce(Unit.State.Idle);
												  SingletonMonoBehaviour<BattleEffectManager>.Instance.ShowEffect(EffectType.Cure, actor.CharacterModel);
												  actor.Animation.Revive();
											  });

											  // 待機時間は適当に
											  return UniRx.Observable.AsUnitObservable(UniRx.Observable.Timer(TimeSpan.FromSeconds(2)))
													  .Subscribe(observer);
										  });
	}

	private static int GetActorSortingPriority(BattleUnit unit)
	{
		// 詠唱開始してたら
		if (unit.IsDoing)
		{
			// Acting enemies get 10000, enough to outweigh the 200 swing from height; an acting
			// hero's 1 only breaks ties at equal height.
			return unit.IsEnemySide ? 10000 : 1;
		}

		return 0;
	}

	public static int SortingOrderComparer(UnitActor lhs, UnitActor rhs)
	{
		var _lhs = lhs.transform.position.y;
		var _rhs = rhs.transform.position.y;

		var yDistance = _rhs - _lhs;
		var yOrderWeight = 0;
		if (!Mathf.Approximately(yDistance, 0.0f))
		{
			// Example: lhs y 50, rhs y 99, both idle: weight +100, so lhs 100 minus rhs -100 gives
			// 200 > 0 and the lower lhs sorts later. An acting enemy at lhs y 99 against an idle
			// rhs at y 50: 9900 - 100 = 9800, still later.
			yOrderWeight = (int)Mathf.Sign(yDistance) * 100;
		}

		var lhsPriority = GetActorSortingPriority(lhs.Unit) + yOrderWeight;
		var rhsPriority = GetActorSortingPriority(rhs.Unit) - yOrderWeight;

		return lhsPriority - rhsPriority;
	}

	// 毎フレーム、ユニットのソートをする
	void LateUpdate()
	{
		// A bubble sort is stable and swaps only on a positive result, so actors that compare
		// equal keep last frame's order.
		for (var outerLoop = 0; outerLoop < sortedActorList.Count - 1; ++outerLoop)
		{
			for (var innerLoop = 0; innerLoop < sortedActorList.Count - 1 - outerLoop; ++innerLoop)
			{
				UnitActor leftActor = sortedActorList[innerLoop];
				UnitActor rightActor = sortedActorList[innerLoop + 1];
				int comparedValue = SortingOrderComparer(leftActor, rightActor);
				if (comparedValue > 0)
				{
					sortedActorList[innerLoop] = rightActor;
					sortedActorList[innerLoop + 1] = leftActor;
				}
			}
		}

		// The list index becomes the sorting order, so actors lower on screen or acting get the
		// larger values.
		for (var i = 0; i < sortedActorList.Count; ++i)
		{
			var actor = sortedActorList[i];
			actor.Animation.SetSortingOrder(i);
		}
	}
}
