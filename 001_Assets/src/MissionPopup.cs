/*
 * Shows a tabbed mission popup. Missions come from the server or from Open and are sorted into one
 * list, and a lazily cached list for each tab filters it by MissionType. PrepareMissionListView
 * picks a tab, sets the tab toggles and hands that tab's list to the list view, while
 * UpdateTabBadge sets each tab's badge. Claiming missions, one at a time or for the whole page,
 * sends an apply request. On success the claimed missions are removed, the caches are cleared and
 * the view and badges are rebuilt. Closing stores the current tab, so the next opening of this
 * instance shows it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class MissionPopup : PopupComponent
{
    /// <summary>
    /// The values are compared as integers against Mission.MissionType, so UNIT is 2, DAILY is 3
    /// and WEEKLY is 4, following NORMAL = 1.
    /// </summary>
    public enum ShowMissionType
    {
        NORMAL = 1,
        UNIT,
        DAILY,
        WEEKLY,
    }

    private Dictionary<ShowMissionType, UIToggle> TabToggleMap
    {
        get
        {
            // Built on first access by path lookup, so each Tab1–Tab4 path must exist under this
            // transform or GetComponent is called on null.
            return tabToggleMap ?? (tabToggleMap = new Dictionary<ShowMissionType, UIToggle>()
            {
                { ShowMissionType.NORMAL, transform.Find("MissionPopUp/Mission/PopUpBG/Tab1").GetComponent<UIToggle>() },
                { ShowMissionType.UNIT, transform.Find("MissionPopUp/Mission/PopUpBG/Tab2").GetComponent<UIToggle>() },
                { ShowMissionType.DAILY, transform.Find("MissionPopUp/Mission/PopUpBG/Tab3").GetComponent<UIToggle>() },
                { ShowMissionType.WEEKLY, transform.Find("MissionPopUp/Mission/PopUpBG/Tab4").GetComponent<UIToggle>() },
            });
        }
    }
    private Dictionary<ShowMissionType, UIToggle> tabToggleMap;

    /// <summary>
    /// Filters missionList on first access and caches the result until ClearCache nulls it. A
    /// mission whose MissionType is not 1–4 appears in none of the four tabs.
    /// </summary>
    private List<Mission> NormalMissionList
    {
        get
        {
            if (_normalMissionList == null)
            {
                _normalMissionList = missionList
                    .Where(mission => mission.MissionType == (int)ShowMissionType.NORMAL)
                    .ToList();
            }
            return _normalMissionList;
        }
    }
    private List<Mission> _normalMissionList;

    private List<Mission> UnitMissionList
    {
        get
        {
            if (_unitMissionList == null)
            {
                _unitMissionList = missionList
                    .Where(mission => mission.MissionType == (int)ShowMissionType.UNIT)
                    .ToList();
            }
            return _unitMissionList;
        }
    }
    private List<Mission> _unitMissionList;

    private List<Mission> DailyMissionList
    {
        get
        {
            if (_dailyMissionList == null)
            {
                _dailyMissionList = missionList
                    .Where(mission => mission.MissionType == (int)ShowMissionType.DAILY)
                    .ToList();
            }
            return _dailyMissionList;
        }
    }
    private List<Mission> _dailyMissionList;

    private List<Mission> WeeklyMissionList
    {
        get
        {
            if (_weeklyMissionList == null)
            {
                _weeklyMissionList = missionList
                    .Where(mission => mission.MissionType == (int)ShowMissionType.WEEKLY)
                    .ToList();
            }
            return _weeklyMissionList;
        }
    }
    private List<Mission> _weeklyMissionList;

    /// <summary>利用可能なミッションがない場合、特定したTabへ強制的に遷移</summary>
    private ShowMissionType DefaultMissionType
    {
        get
        {
            // A stored tab wins; otherwise the first non-empty list in the order daily, weekly,
            // normal, unit is chosen. For example, with no daily missions and three weekly ones,
            // WEEKLY is returned. If every list is empty, DAILY is returned.
            if (defaultMissionType != null)
            {
                return (ShowMissionType)defaultMissionType;
            }
            else if (DailyMissionList.Count > 0)
            {
                return ShowMissionType.DAILY;
            }
            else if (WeeklyMissionList.Count > 0)
            {
                return ShowMissionType.WEEKLY;
            }
            else if (NormalMissionList.Count > 0)
            {
                return ShowMissionType.NORMAL;
            }
            else if (UnitMissionList.Count > 0)
            {
                return ShowMissionType.UNIT;
            }
            else
            {
                return ShowMissionType.DAILY;
            }
        }
    }
    /// <summary>
    /// Set by Open when it gets a non-null argument and by OnClose, and never reset to null, so it
    /// carries over between openings of the same instance.
    /// </summary>
    private ShowMissionType? defaultMissionType;

    private List<Mission> CurrentMissionList
    {
        get
        {
            // Reads what the list view was last initialized with, not the cached per-tab lists.
            return missionListView.Items;
        }
    }

    private List<Mission> CurrentPageMissionList
    {
        get
        {
            return missionListView.CurrentPageItems;
        }
    }

    /// <summary>
    /// Null means no tab is shown yet; OnClose resets it so the early return in
    /// PrepareMissionListView cannot skip the first request after reopening.
    /// </summary>
    private ShowMissionType? currentShowMissionType;
    private List<Mission> missionList;
    private bool missionUpdated = false;

    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private MissionListView missionListView;
    [SerializeField]
    public GameObject itemPrefab;
    [SerializeField]
    private CommonBadgeComponent normalMissionBadge;
    [SerializeField]
    private CommonBadgeComponent unitMissionBadge;
    [SerializeField]
    private CommonBadgeComponent dailyMissionBadge;
    [SerializeField]
    private CommonBadgeComponent weeklyMissionBadge;
    [SerializeField]
    private UILabel cautionLabel;

    public static MissionPopup OpenWithRequest(ShowMissionType? defaultMisssionType = null)
    {
        // The popup is returned at once, before the request finishes; it is opened only inside the
        // Done callback with the converted missions.
        var popup = PreparePopupPrefab<MissionPopup>("MyPage/Prefabs", "HomeMissionPopUp");
        API.Requester.StartWith(new API.MissionListRequest()).Done(res =>
        {
            var response = res as API.MissionListResponse;
            var missions = response.Missions.Select(m => new Mission(m));
            popup.Open(missions, defaultMisssionType);
        });
        return popup;
    }

    public Promises.Promise Open(IEnumerable<Mission> missions, ShowMissionType? defaultMisssionType = null)
    {
        // Sorted once here, and the tab lists filter this list, so each tab keeps this order.
        missionList = Mission.SortMissions(missions).ToList();
        // A null argument leaves any tab stored earlier in place.
        if (defaultMisssionType != null)
        {
            defaultMissionType = (ShowMissionType)defaultMisssionType;
        }
        return Open();
    }

    protected override void PrepareOnce()
    {
        // Each newly drawn page scrolls back to the top and recomputes the scroll bounds for the
        // new items.
        missionListView.OnDrawPage += () =>
        {
            scrollView.ResetPosition();
            scrollView.InvalidateBounds();
        };
        var baseObj = transform.Find("MissionPopUp/Mission");
        var closeButton = baseObj.Find("OK").GetComponent<UIButton>();
        closeButton.OnClickAsObservable().Subscribe(_ => OnClose()).AddTo(gameObject);

        var tab1Button = baseObj.Find("PopUpBG/Tab1").GetComponent<UIButton>();
        var tab2Button = baseObj.Find("PopUpBG/Tab2").GetComponent<UIButton>();
        var tab3Button = baseObj.Find("PopUpBG/Tab3").GetComponent<UIButton>();
        var tab4Button = baseObj.Find("PopUpBG/Tab4").GetComponent<UIButton>();

        var switchNormalMission = (Action)(() => PrepareMissionListView(ShowMissionType.NORMAL));
        var switchUnitMission = (Action)(() => PrepareMissionListView(ShowMissionType.UNIT));
        var switchDailyMission = (Action)(() => PrepareMissionListView(ShowMissionType.DAILY));
        var switchWeeklyMission = (Action)(() => PrepareMissionListView(ShowMissionType.WEEKLY));
        tab1Button.onClick.Add(new EventDelegate(switchNormalMission.Invoke));
        tab2Button.onClick.Add(new EventDelegate(switchUnitMission.Invoke));
        tab3Button.onClick.Add(new EventDelegate(switchDailyMission.Invoke));
        tab4Button.onClick.Add(new EventDelegate(switchWeeklyMission.Invoke));

        // The back key closes the popup the same way the OK button does.
        SetBackKey(OnClose);
        // Each prepare emission shows the default tab from page 1 and refreshes the badges.
        OnPrepareAsObservable().Subscribe(_ => OnPrepare()).AddTo(gameObject);
    }

    private void OnPrepare()
    {
        PrepareMissionListView(resetPage: true);
        UpdateTabBadge();
    }

    /// <summary>バッジを生成</summary>
    private void UpdateTabBadge()
    {
        // A tab with achieved missions gets their count; otherwise its badge is shown only if some
        // mission is new.
        var normalAchievedCount = NormalMissionList.Count(mission => mission.IsAchieved);
        if (normalAchievedCount > 0)
        {
            normalMissionBadge.Count = normalAchievedCount;
        }
        else
        {
            normalMissionBadge.SetActive(NormalMissionList.Any(mission => mission.IsNew));
        }

        var unitAchievedCount = UnitMissionList.Count(mission => mission.IsAchieved);
        if (unitAchievedCount > 0)
        {
            unitMissionBadge.Count = unitAchievedCount;
        }
        else
        {
            unitMissionBadge.SetActive(UnitMissionList.Any(mission => mission.IsNew));
        }

        var dailyAchievedCount = DailyMissionList.Count(Mission => Mission.IsAchieved);
        if (dailyAchievedCount > 0)
        {
            dailyMissionBadge.Count = dailyAchievedCount;
        }
        else
        {
            dailyMissionBadge.SetActive(DailyMissionList.Any(mission => mission.IsNew));
        }

        var weeklyAchievedCount = WeeklyMissionList.Count(Mission => Mission.IsAchieved);
        if (weeklyAchievedCount > 0)
        {
            weeklyMissionBadge.Count = weeklyAchievedCount;
        }
        else
        {
            weeklyMissionBadge.SetActive(WeeklyMissionList.Any(mission => mission.IsNew));
        }
    }

    private void PrepareMissionListView(ShowMissionType? showMissionType = null, bool resetPage = false, bool reflesh = false)
    {
        // Choosing the tab that is already shown does nothing unless reflesh is set; a null type
        // always rebuilds, using DefaultMissionType.
        if (!reflesh && showMissionType != null && currentShowMissionType == showMissionType)
        {
            return;
        }
        currentShowMissionType = showMissionType == null ? DefaultMissionType : showMissionType.Value;
        missionUpdated = false;

        foreach (var pair in TabToggleMap)
        {
            var showMissionTypeKey = pair.Key;
            var toggle = pair.Value;
            toggle.Set(currentShowMissionType == showMissionTypeKey);
        }

        // Switching tabs keeps the list view's current page number unless resetPage is set.
        int pageNum = resetPage ? 1 : missionListView.CurrentPageNum;

        List<Mission> missions;
        switch (currentShowMissionType)
        {
            case ShowMissionType.NORMAL:
                missions = NormalMissionList; break;
            case ShowMissionType.UNIT:
                missions = UnitMissionList; break;
            case ShowMissionType.DAILY:
                missions = DailyMissionList; break;
            case ShowMissionType.WEEKLY:
                missions = WeeklyMissionList; break;
            default:
                missions = NormalMissionList;
                break;
        }

        missionListView.Initialize(missions, pageNum);
        // The caution label is shown only when the chosen tab has no missions.
        cautionLabel.gameObject.SetActive(missions.Count == 0);
    }

    /// <summary>ミッションクリック時の処理</summary>
    public void OnClickMissionItem(Mission mission)
    {
        // Clicking a mission that is not achieved is ignored.
        if (!mission.IsAchieved) return;
        SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
        var missions = new List<Mission>() { mission };
        ApplyMissions(missions, true);
    }

    /// <summary>一括受取ボタンクリック時の処理</summary>
    public void OnAllReceiveClick()
    {
        SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
        // Only achieved missions on the visible page are collected, not the whole tab.
        var applyMissionList = CurrentPageMissionList.Where(mission => mission.IsAchieved).ToList();
        if (applyMissionList.Count > 0)
        {
            // The batch claim runs only after confirmation and plays no reward animation.
            Popup.Instance.Confirm("画面内のミッション報酬を\n全て受け取りますか？").Done(() => ApplyMissions(applyMissionList, false));
        }
        else
        {
            Popup.Instance.Message("達成済みのミッションがありません。");
        }
    }

    /// <summary>受け取り処理</summary>
    public void ApplyMissions(List<Mission> missions, bool playAnimation = true)
    {
        // Mission ids are boxed to object for the request's id list.
        var request = new API.ApplyMissionsRequest()
        {
            MissionIds = missions.Select(mission => (object)mission.Id).ToList()
        };

        API.Requester.StartWith(request).Done(res =>
        {
            // Missions are marked applied only after the request succeeds; if it fails, the list
            // stays unchanged.
            foreach (var mission in missions) mission.IsApplied = true;
            if (playAnimation)
            {
                // Only the first mission's reward is animated; the list refreshes after the
                // animation emits.
                PlayGetBonusAnimationAsObservable(missions.First()).Subscribe(_ => UpdateMissions()).AddTo(gameObject);
            }
            else
            {
                UpdateMissions();
            }
        });
    }

    /// <summary>ミッションのリストを更新する</summary>
    public void UpdateMissions()
    {
        ClearCache();
        // Caches are cleared first so the tab lists rebuild from this filtered, re-sorted list on
        // next access.
        this.missionList = Mission.SortMissions(missionList.Where(mission => !mission.IsApplied)).ToList();
        // Read before the refresh, so it clears the New flag on the items the user was just
        // looking at.
        CurrentPageMissionList.ForEach(mission => mission.IsNew = false);
        // reflesh forces a rebuild of the same tab, and the current page number is kept.
        PrepareMissionListView(currentShowMissionType, reflesh: true);
        UpdateTabBadge();
    }

    public IObservable<UniRx.Unit> PlayGetBonusAnimationAsObservable(Mission mission)
    {
        return Observable.Create<UniRx.Unit>(observer =>
        {
            // A child named MissionBonusItem from an earlier call is reused; otherwise one is
            // loaded and named so later calls find it.
            var missionBonusItemTransform = transform.Find("MissionBonusItem");
            if (missionBonusItemTransform == null)
            {
                var prefab = Resources.Load<GameObject>("MyPage/Prefabs/MissionBonusItem");
                missionBonusItemTransform = NGUITools.AddChild(gameObject, prefab).transform;
                missionBonusItemTransform.name = "MissionBonusItem";
            }
            missionBonusItemTransform.gameObject.SetActive(true);
            var getItemTransform = missionBonusItemTransform.Find("PopUp/GetItem");
            getItemTransform.Find("ItemIcon").GetComponent<UI2DSprite>().sprite2D = Item.FindSprite(mission.ItemType, mission.ChildMasterId, mission.ItemParams);
            getItemTransform.Find("ItemName").GetComponent<UILabel>().text = string.Format("{0}×{1}", mission.ItemName, mission.ItemCount);
            var tween = getItemTransform.GetComponent<TweenScale>();
            var disposables = new CompositeDisposable();

            var isForward = true;
            // Runs twice. After the forward tween it plays a sound and waits for a mouse click to
            // reverse the tween. After the reverse tween it emits once and completes.
            var tweenOnFinish = (Action)(() =>
            {
                if (isForward)
                {
                    SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.GetItem);
                    this.UpdateAsObservable().Where(_ => Input.GetMouseButtonDown(0)).Subscribe(_ =>
                    {
                        isForward = false;
                        tween.PlayReverse();
                    }).AddTo(disposables);
                }
                else
                {
                    observer.OnNext(UniRx.Unit.Default);
                    observer.OnCompleted();
                }
            });
            var eventDelegate = new EventDelegate(tweenOnFinish.Invoke);
            tween.SetOnFinished(eventDelegate);
            tween.PlayForward();

            // Disposing the subscription hides the reward, stops the tween, detaches the finish
            // handler and ends the click listener.
            Disposable.Create(() =>
            {
                missionBonusItemTransform.gameObject.SetActive(false);
                tween.enabled = false;
                tween.onFinished.Remove(eventDelegate);
            }).AddTo(disposables);
            return disposables;
        });
    }

    private void OnClose()
    {
        ClearCache();
        // Remembers the tab shown at closing so DefaultMissionType returns to it next time.
        defaultMissionType = currentShowMissionType;
        currentShowMissionType = null;
        // The MyPage badge is refreshed before closing so it reflects missions claimed here.
        Page.manager.MyPage.UpdateBadge();

        Close();
    }

    private void ClearCache()
    {
        _normalMissionList = null;
        _unitMissionList = null;
        _dailyMissionList = null;
        _weeklyMissionList = null;
    }
}
