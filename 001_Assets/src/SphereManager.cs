using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;

/// <summary>
/// スフィアの準備・発動と、ガード成功で溜まるコスト.
/// </summary>
public class SphereManager : BattleMonoBehaviour
{
	static readonly Dictionary<GuardResult, int> GUARD_COST_MAP = new Dictionary<GuardResult, int> {
		{ GuardResult.Good,		15 },
		{ GuardResult.Perfect,	30 },
		{ GuardResult.Perfect2,	40 },
		{ GuardResult.Perfect3,	50 },
	};

	public static SphereManager Instance
	{
		get { return SingletonMonoBehaviour<BattleManager>.Instance.SphereManager; }
	}

	readonly Subject<SphereActivateCommand> onSphereActivated = new Subject<SphereActivateCommand>();
	bool isInputLock;
	int activatingCount;

	public bool IsLock
	{
		get { return isInputLock || activatingCount > 0; }
	}

	public bool CanActivate
	{
		get { return !IsLock && Battle.SphereStore.Local.SphereList.Any(sphere => sphere.IsReady); }
	}

	public IObservable<UniRx.Unit> OnSphereActivatedAsObservable()
	{
		return onSphereActivated.AsUnitObservable();
	}

	public void Prepare()
	{
		var store = Battle.SphereStore;

		var footer = UILayer.Footer;
		if (Battle.IsMulti) {
			footer.SphereIconList.Disable();
			footer.MultiSphereObject.SetActive(true);
			var iconLists = footer.MultiSphereIconLists;
			for (int i = 0; i < iconLists.Length; i++) {
				if (i < store.PlayerSphereList.Count) {
					iconLists[i].Prepare(store, store.PlayerSphereList[i]);
				} else {
					iconLists[i].Disable();
				}
			}
		} else {
			footer.MultiSphereObject.SetActive(false);
			footer.SphereIconList.Prepare(store, store.Local);
		}
	}

	/// <summary>
	/// スフィアを全部消す(チュートリアル用).
	/// </summary>
	public void Clear()
	{
		var store = Battle.SphereStore;
		foreach (var playerSphere in store.PlayerSphereList) {
			playerSphere.SphereList.Clear();
		}
		store.UpdateSphereList();
		store.NotifyUpdatePlayerSpheres();
	}

	public void SetInputLock(bool isLock)
	{
		isInputLock = isLock;
	}

	public void BeginActivate()
	{
		activatingCount++;
	}

	public void EndActivate()
	{
		activatingCount = System.Math.Max(activatingCount - 1, 0);
	}

	/// <summary>
	/// 使えるスフィアを source の効果で発動する(マスターの BattleServer に頼む).
	/// </summary>
	public void Activate(Sphere sphere, UnitActor source)
	{
		if (sphere == null || !sphere.IsReady || IsLock) {
			return;
		}

		HeadQuarter.RequestToMaster("ActivateSphereRPC", sphere.Id, source.Unit.UniqueId);
	}

	/// <summary>
	/// サーバーで作られた発動コマンドを再生する.
	/// </summary>
	public void Execute(SphereActivateCommand command)
	{
		command.ExecuteAsync()
			.Subscribe(executed => onSphereActivated.OnNext(executed))
			.AddTo(this);
	}

	/// <summary>
	/// ガードの結果に応じてスフィアのコストを溜める.
	/// </summary>
	public void ComputeGuardCost(BattleSnapshot snapshot, GuardResult result)
	{
		int cost;
		if (!GUARD_COST_MAP.TryGetValue(result, out cost)) {
			return;
		}
		var store = Battle.SphereStore;
		store.IncreaseSphereCost(snapshot, cost);
		store.RegisterSnapshot(snapshot);
	}
}
