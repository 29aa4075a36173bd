/*
 * Polls guild battle state and loads the assets its screens need. StartSubscribe sets up a shared
 * CompositeDisposable and fetch subject, then StartSubscribeCore sends a fetch, updates
 * GuildBattle and schedules the next round through StartNextSubscribe after PollingInterval. The
 * loop stops when the battle id changes, when the current controller is no longer the battle
 * screen, or when StopSubscribe is called. The Request methods wrap API calls as observables that
 * emit one Unit and complete even when the request fails. The Fetch methods queue bundle paths
 * with ResourceService.WillFetch and then run a single fetch.
 */
using GameKit;
using System;
using System.Collections.Generic;
using UniLinq;
using UniRx;

public class GuildBattleService : SingletonMonoBehaviour<GuildBattleService>
{
	private static readonly List<string> EFFECT_ASSET_BUNDLE_LIST = new List<string>
	{
		"Common/Effects/Prefab/Aura03",
		"Common/Effects/Prefab/Aura_under01",
		"Battle/Sprites/Shadow"
	};

	public static readonly string GUILD_ABILITY_ASSET_BUNDLE_PATH = "Items/AbilityIcon/GuildAbility";

	public static readonly string ART_EFFECT_ASSET_BUNDLE_PATH = "Items/AbilityIcon/ArtEffect";

	private CompositeDisposable eventResources;

	private IConnectableObservable<UniRx.Unit> onFirstFetch;

	private Subject<UniRx.Unit> onFetch;

	/// <summary>
	/// True from StartSubscribe until StopSubscribe or a battle-end check clears eventResources.
	/// </summary>
	public bool HasSubscribed => eventResources != null;

	/// <summary>
	/// Holds GuildBattle.FIRST_FETCH_TIME until the first successful fetch, which marks the next
	/// request as a full one with no incremental fields.
	/// </summary>
	public int LastRequestAt
	{
		get;
		private set;
	}

	/// <summary>
	/// Set by RequestBattleInformation, and used by the polling loop to detect that the server has
	/// moved on to a different battle.
	/// </summary>
	public string BattleId
	{
		get;
		private set;
	}

	/// <summary>
	/// On a first start, LastRequestAt is reset. A restart stops the running loop but keeps
	/// LastRequestAt, so the next request stays incremental. Call this before OnFetchAsObservable
	/// or OnFirstFetchAsObservable, whose fields are null until then.
	/// </summary>
	public void StartSubscribe()
	{
		if (!HasSubscribed)
		{
			LastRequestAt = GuildBattle.FIRST_FETCH_TIME;
		}
		else
		{
			StopSubscribe();
		}
		eventResources = new CompositeDisposable();
		onFetch = new Subject<UniRx.Unit>();
		// First().PublishLast() caches the first fetch notification. Connect is called right away
		// so the value is captured even before anyone subscribes, and later subscribers still
		// receive it.
		onFirstFetch = onFetch.First().PublishLast();
		onFirstFetch.Connect();
		StartSubscribeCore();
	}

	private void StartSubscribeCore()
	{
		// Clear disposes the previous round's request and timer subscriptions so that only one
		// round is held at a time.
		eventResources.Clear();
		API.FetchBattlesRequest fetchBattlesRequest = new API.FetchBattlesRequest();
		// The first request goes out with none of these fields. Later requests carry the last
		// request time and, when known, the battle id and the last chat and system message ids.
		if (LastRequestAt != GuildBattle.FIRST_FETCH_TIME)
		{
			fetchBattlesRequest.LastRequestAt = LastRequestAt;
			if (BattleId != null)
			{
				fetchBattlesRequest.BattleId = BattleId;
			}
			if (SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.LastChatMessageId != null)
			{
				fetchBattlesRequest.LastChatMessageId = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.LastChatMessageId;
			}
			if (SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.LastSystemMessageId != null)
			{
				fetchBattlesRequest.LastSystemMessageId = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.LastSystemMessageId;
			}
		}
		fetchBattlesRequest.StartWithAsObservable<API.FetchBattlesResponse>(null).Subscribe(delegate(API.FetchBattlesResponse response)
		{
			SingletonMonoBehaviour<GuildBattle>.Instance.UpdateFromFetchBattlesResponse(response);
			// A known BattleId that differs from the fetched one means the battle has ended.
			// Polling stops, a popup is shown, and once it is dismissed the controller switches to
			// the guild page. A null BattleId skips this check.
			if (BattleId != null && BattleId != SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.BattleId)
			{
				StopSubscribe();
				Popup.Instance.Message("ギルドバトルが終了しました。\nギルド画面へ戻ります。").Done(delegate
				{
					SingletonMonoBehaviour<GuildBattleManager>.Instance.GetController().SwitchGuildPage();
				});
			}
			else
			{
				// LastRequestAt is updated before onFetch fires, so subscribers and the next
				// request both see the new value.
				LastRequestAt = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.LastRequestAt;
				onFetch.OnNext(UniRx.Unit.Default);
				StartNextSubscribe();
			}
		}, delegate(Exception e)
		{
			// A failed fetch does not end polling; the same request is retried after the interval.
			StartNextSubscribe();
		}).AddTo(eventResources);
	}

	private void StartNextSubscribe()
	{
		// PollingInterval is read in seconds on every round, so a value of 5 fires the timer 5 s
		// after each response or error.
		TimeSpan dueTime = TimeSpan.FromSeconds(SingletonMonoBehaviour<GuildBattle>.Instance.ConstData.PollingInterval);
		Observable.Timer(dueTime).Subscribe(delegate
		{
			// Polling continues only while "GuildBattleController" is the current controller.
			// Leaving the screen ends the loop at the next tick.
			if (SingletonMonoBehaviour<GameKit.LocateService>.Instance.CurrentControllerName == "GuildBattleController")
			{
				StartSubscribeCore();
			}
			else
			{
				StopSubscribe();
			}
		}).AddTo(eventResources);
	}

	/// <summary>
	/// Disposing eventResources cancels any pending request and timer. A second call does nothing
	/// because eventResources is already null.
	/// </summary>
	public void StopSubscribe()
	{
		if (eventResources != null)
		{
			eventResources.Dispose();
			eventResources = null;
			onFetch.Dispose();
			onFetch = null;
			onFirstFetch = null;
		}
	}

	/// <summary>
	/// Errors are swallowed so that chained observables always continue. Only a success updates
	/// GuildBattle, user data and BattleId.
	/// </summary>
	public IObservable<UniRx.Unit> RequestBattleInformation()
	{
		API.BattleInformationsRequest request = new API.BattleInformationsRequest();
		return Observable.Create((IObserver<UniRx.Unit> observer) => request.StartWithAsObservable<API.BattleInformationsResponse>().Subscribe(delegate(API.BattleInformationsResponse res)
		{
			API.BattleInformationsResponse res2 = res;
			SingletonMonoBehaviour<GuildBattle>.Instance.UpdateFromBattleInformationsResponse(res2);
			SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(res2.Updates);
			BattleId = res2.BattleId;
			observer.OnNext(UniRx.Unit.Default);
			observer.OnCompleted();
		}, delegate(Exception e)
		{
			observer.OnNext(UniRx.Unit.Default);
			observer.OnCompleted();
		}));
	}

	/// <summary>
	/// Loads battle constants such as PollingInterval and BGM data into GuildBattle, and emits one
	/// Unit on success or failure.
	/// </summary>
	public IObservable<UniRx.Unit> RequestBattleConsts()
	{
		API.BattleConstsRequest request = new API.BattleConstsRequest();
		return Observable.Create((IObserver<UniRx.Unit> observer) => request.StartWithAsObservable<API.BattleConstsResponse>().Subscribe(delegate(API.BattleConstsResponse res)
		{
			API.BattleConstsResponse response = res;
			SingletonMonoBehaviour<GuildBattle>.Instance.UpdateFromBattleConstResponse(response);
			observer.OnNext(UniRx.Unit.Default);
			observer.OnCompleted();
		}, delegate(Exception e)
		{
			observer.OnNext(UniRx.Unit.Default);
			observer.OnCompleted();
		}));
	}

	/// <summary>
	/// The detail request and, only when the ability master is not cached, the ability item request
	/// are sent in one Requester batch. Each response updates GuildBattle in its own Done handler.
	/// </summary>
	public IObservable<UniRx.Unit> RequestBattleDetailInformations()
	{
		return Observable.Create(delegate(IObserver<UniRx.Unit> observer)
		{
			API.Requester requester = new API.Requester();
			API.BattleDetailInformationsRequest request = new API.BattleDetailInformationsRequest();
			requester.Add(request).Done(delegate(API.Response res)
			{
				SingletonMonoBehaviour<GuildBattle>.Instance.UpdateFromBattleDetailInformationsResponse(res as API.BattleDetailInformationsResponse);
			});
			if (!SingletonMonoBehaviour<GuildBattle>.Instance.AbilityMaster.IsCachedAbilityMaster)
			{
				API.GuildBattleAbilityItemsRequest request2 = new API.GuildBattleAbilityItemsRequest();
				requester.Add(request2).Done(delegate(API.Response res)
				{
					SingletonMonoBehaviour<GuildBattle>.Instance.UpdateFromGuildBattleAbilityItemsResponse(res as API.GuildBattleAbilityItemsResponse);
				});
			}
			return requester.StartAsObservable().Subscribe(delegate
			{
				observer.OnNext(UniRx.Unit.Default);
				observer.OnCompleted();
			}, delegate(Exception e)
			{
				observer.OnNext(UniRx.Unit.Default);
				observer.OnCompleted();
			});
		});
	}

	/// <summary>
	/// The Requester's error popup is turned off, so a failure is reported only through
	/// onErrorCallback, which may be null. On success, both Updates and Wallet are applied to
	/// UserService.
	/// </summary>
	public IObservable<UniRx.Unit> RequestCureBattlePoint(Action<API.ErrorResponse> onErrorCallback)
	{
		return Observable.Create(delegate(IObserver<UniRx.Unit> observer)
		{
			API.Requester requester = new API.Requester
			{
				IsUsingPopupWhenError = false
			};
			API.CureBattlePointRequest request = new API.CureBattlePointRequest();
			requester.Add(request).Done(delegate(API.Response res)
			{
				API.CureBattlePointResponse cureBattlePointResponse = res as API.CureBattlePointResponse;
				SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(cureBattlePointResponse.Updates);
				SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(cureBattlePointResponse.Wallet);
			}).Fail(delegate(API.Response res)
			{
				if (onErrorCallback != null)
				{
					onErrorCallback(res as API.ErrorResponse);
				}
			});
			return requester.StartAsObservable().Subscribe(delegate
			{
				observer.OnNext(UniRx.Unit.Default);
				observer.OnCompleted();
			}, delegate(Exception e)
			{
				observer.OnNext(UniRx.Unit.Default);
				observer.OnCompleted();
			});
		});
	}

	/// <summary>
	/// Applies the ability-use response to GuildBattle, and emits one Unit on success or failure.
	/// </summary>
	public IObservable<UniRx.Unit> RequestBattleUseAbility()
	{
		API.BattleUseAbilityRequest request = new API.BattleUseAbilityRequest();
		return Observable.Create((IObserver<UniRx.Unit> observer) => request.StartWithAsObservable<API.BattleUseAbilityResponse>().Subscribe(delegate(API.BattleUseAbilityResponse res)
		{
			SingletonMonoBehaviour<GuildBattle>.Instance.UpdateFromBattleUseAbilityResponse(res);
			observer.OnNext(UniRx.Unit.Default);
			observer.OnCompleted();
		}, delegate(Exception e)
		{
			observer.OnNext(UniRx.Unit.Default);
			observer.OnCompleted();
		}));
	}

	/// <summary>
	/// Returns every fetch notification for the current subscription. This throws if onFetch is
	/// null, before StartSubscribe or after polling has stopped.
	/// </summary>
	public IObservable<UniRx.Unit> OnFetchAsObservable()
	{
		return onFetch.AsObservable();
	}

	public IObservable<UniRx.Unit> OnFirstFetchAsObservable()
	{
		return onFirstFetch.AsObservable();
	}

	/// <summary>
	/// Queues master data with WillFetchMaster and forwards the fetch result straight to the
	/// subscriber.
	/// </summary>
	public IObservable<UniRx.Unit> PreFetchAssetBundles()
	{
		return Observable.Create(delegate(IObserver<UniRx.Unit> observer)
		{
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetchMaster();
			return SingletonMonoBehaviour<ResourceService>.Instance.FetchAsObservable().Subscribe(observer);
		});
	}

	public IObservable<UniRx.Unit> FetchGuildBattleInformationAssetBundles()
	{
		return Observable.Create(delegate(IObserver<UniRx.Unit> observer)
		{
			// Dummy units in the enemy area data are skipped. Every other unit queues its my-page
			// bundles and the bundles of each equipped dress-up part.
			List<Unit> list = (from x in SingletonMonoBehaviour<GuildBattle>.Instance.Information.EnemyGuild.AreaDatas
				select x.Unit).ToList();
			foreach (Unit unit in list)
			{
				if (!unit.IsDummy)
				{
					SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(unit.MyPageAssetBundlePathList, 0);
					SingletonMonoBehaviour<ResourceService>.Instance.WillFetch((from item in unit.EquippedDressupParts
						select item.PartsAssetBundlePath).ToList(), 0);
				}
			}
			// The shared effects, the background, the guild ability icons and the art effect icons
			// are queued with isTemporary false.
			for (int i = 0; i < EFFECT_ASSET_BUNDLE_LIST.Count; i++)
			{
				SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(EFFECT_ASSET_BUNDLE_LIST[i], 0, isTemporary: false);
			}
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(GuildBattleBackground.ASSET_BUNDLE_NAME, 0, isTemporary: false);
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(GUILD_ABILITY_ASSET_BUNDLE_PATH, 0, isTemporary: false);
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(ART_EFFECT_ASSET_BUNDLE_PATH, 0, isTemporary: false);
			return SingletonMonoBehaviour<ResourceService>.Instance.FetchAsObservable().Subscribe(observer);
		});
	}

	public IObservable<UniRx.Unit> FetchGuildBattleConstsAssetBundles()
	{
		return Observable.Create(delegate(IObserver<UniRx.Unit> observer)
		{
			// Queues both the fever and the normal battle BGM bundles named in the constants.
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetBgm(SingletonMonoBehaviour<GuildBattle>.Instance.ConstData.BGMData.FeverPath), 0, isTemporary: false);
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetBgm(SingletonMonoBehaviour<GuildBattle>.Instance.ConstData.BGMData.Path), 0, isTemporary: false);
			return SingletonMonoBehaviour<ResourceService>.Instance.FetchAsObservable().Subscribe(observer);
		});
	}

	/// <summary>
	/// Same icon queueing as the detail fetch, but returned as a Promise. Abilities with
	/// IsOutOfTime are skipped, as are null or dummy units. When there is no active ability, the
	/// fetch still runs with whatever is already queued.
	/// </summary>
	public Promises.Promise FetchGuildBattleFetchAssetBundlesPromise()
	{
		if (SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.GetActiveAbilityCount() > 0)
		{
			List<GuildBattleGuildAbilityData> guildAbilities = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.GuildAbilities;
			IEnumerable<GuildBattleGuildAbilityData> activeAbilities = from x in guildAbilities
				where !x.IsOutOfTime
				select x;

			Func<GuildBattleGuildAbilityData, Unit> evaluator = delegate(GuildBattleGuildAbilityData x)
			{
				return x.Unit;
			};
			foreach (Unit item in activeAbilities.Select(evaluator))
			{
				if (item == null || item.IsDummy)
				{
					continue;
				}
				SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(item.IconAssetBundlePath, 0, isTemporary: false);
			}
		}
		return SingletonMonoBehaviour<ResourceService>.Instance.Fetch(LoadingManager.Param.None);
	}

	/// <summary>
	/// memberAbilitiyDatas must not be null. With an empty list nothing is queued here, but
	/// FetchAsObservable still runs. LocalDataPath is lower-cased before it is queued.
	/// </summary>
	public IObservable<UniRx.Unit> FetchAbilityEffectAssetBundles(List<GuildBattleMemberAbilityData> memberAbilitiyDatas)
	{
		return Observable.Create(delegate(IObserver<UniRx.Unit> observer)
		{
			if (memberAbilitiyDatas.Count > 0)
			{
				foreach (Unit item in from x in memberAbilitiyDatas
					select x.Unit)
				{
					if (item == null || item.IsDummy)
					{
						continue;
					}
					SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(item.CutinPath, 0, isTemporary: false);
					SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(item.LocalDataPath.ToLower(), 0, isTemporary: false);
				}
			}
			return SingletonMonoBehaviour<ResourceService>.Instance.FetchAsObservable(LoadingManager.Param.None).Subscribe(observer);
		});
	}

	public IObservable<UniRx.Unit> FetchGuildBattleDetailAssetBundles()
	{
		return Observable.Create(delegate(IObserver<UniRx.Unit> observer)
		{
			if (SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.GetActiveAbilityCount() > 0)
			{
				List<GuildBattleGuildAbilityData> guildAbilities = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.GuildAbilities;
				IEnumerable<GuildBattleGuildAbilityData> activeAbilities = from x in guildAbilities
					where !x.IsOutOfTime
					select x;

				Func<GuildBattleGuildAbilityData, Unit> evaluator = delegate(GuildBattleGuildAbilityData x)
				{
					return x.Unit;
				};
				foreach (Unit item in activeAbilities.Select(evaluator))
				{
					if (item == null || item.IsDummy)
					{
						continue;
					}
					SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(item.IconAssetBundlePath, 0, isTemporary: false);
				}
			}
			// Queues icons for non-dummy detail party units, the primary party leader (with no
			// dummy check) and non-dummy art units.
			List<Unit> list = SingletonMonoBehaviour<GuildBattle>.Instance.Detail.Party.Units;
			foreach (Unit item2 in list)
			{
				if (!item2.IsDummy)
				{
					SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(item2.IconAssetBundlePath, 0, isTemporary: false);
				}
			}
			Unit leader = SingletonMonoBehaviour<UserService>.Instance.PrimaryParty.Leader;
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(leader.IconAssetBundlePath, 0, isTemporary: false);
			List<GuildBattleDetailArtData> arts = SingletonMonoBehaviour<GuildBattle>.Instance.Detail.Arts;
			foreach (Unit item3 in from x in arts
				select x.Unit)
			{
				if (!item3.IsDummy)
				{
					SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(item3.IconAssetBundlePath, 0, isTemporary: false);
				}
			}
			return SingletonMonoBehaviour<ResourceService>.Instance.FetchAsObservable().Subscribe(observer);
		});
	}

	protected override void OnDestroy()
	{
		// Disposing eventResources stops a pending request or timer, so no callback runs after
		// destruction.
		if (eventResources != null)
		{
			eventResources.Dispose();
		}
		base.OnDestroy();
	}
}
