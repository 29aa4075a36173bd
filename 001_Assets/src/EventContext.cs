/*
 * Models one server-defined game event: its timed schedule, its per-user standing and the reward,
 * ranking and delivery data fetched for it on demand. CreateFromResponse maps the response's type
 * string to a subclass factory, and each factory fills the same schedule fields; only some of them
 * create the user and delivery holder objects. State works out the current phase by comparing
 * server time with the four schedule times and BreakHours, and the banner, caution and session
 * properties all derive from it. Each Add...Request helper either returns early because data is
 * cached or queues one request on a shared API.Requester, whose subscription later writes the
 * response into this object. The public Fetch... methods combine helpers inside FetchWithCache,
 * which runs the batch and emits this context when it finishes.
 */
using UniLinq;
using System;
using System.Collections.Generic;
using UniRx;

public class EventContext
{
    // enum Values cast to String
    private static Dictionary<string, EventType> EventTypeMap = new Dictionary<string, EventType>()
    {
        { "ranking", EventType.Ranking },
        { "multi", EventType.Multi },
        { "delivery", EventType.Delivery },
        { "normal", EventType.Normal },
        { "score_ranking", EventType.ScoreRanking },
    };

    /// <summary>
    /// Phases returned by State; the order of the checks in State, not the order here, decides
    /// which one applies when several time conditions overlap.
    /// </summary>
    public enum EventState
    {
        Pending, Open, Break, Counting, Closing, Disable,
    }

    public enum EventType
    {
        None,
        Ranking,
        Multi,
        Delivery,
        Normal,
        ScoreRanking,
    }

    /// <summary>
    /// Holds the player's standing in a ranked event. It keeps the owning context so RankText can
    /// ask whether the event is counting. AddUserStatusRequest, UpdateUserStatus and
    /// UpdateSelfRanking write its values.
    /// </summary>
    public class EventUser
    {
        private EventContext context;
        public EventUser(EventContext context)
        {
            this.context = context;
            Point = 0;
            Ranking = 0;
            // AddUserStatusRequest skips the status request while server time is before this
            // value, so each status response sets when the next one may be sent.
            NextRequestAt = TimeTools.Default;
            Percentile = 0f;
            NextBorderPoint = 0;
            TierId = 0;
            TierName = null;
            IsPercentile = false;
            Caution = null;
        }

        public int Point
        {
            get;
            set;
        }

        public int Ranking
        {
            get;
            set;
        }

        public DateTime NextRequestAt
        {
            get;
            set;
        }

        public float Percentile
        {
            get;
            set;
        }

        public int NextBorderPoint
        {
            get;
            set;
        }

        public int TierId
        {
            get;
            set;
        }

        public string TierName
        {
            get;
            set;
        }

        public bool IsPercentile
        {
            get;
            set;
        }

        public string Caution
        {
            get;
            set;
        }

        /// <summary>
        /// A new SpritePath is built from TierName on every read, so it always follows the latest
        /// tier written by a status response.
        /// </summary>
        public SpritePath TierSpritePath
        {
            get
            {
                return new SpritePath(TierName, null);
            }
        }

        public string PointText
        {
            get
            {
                return string.Format("{0:N0}pt", Point);
            }
        }

        /// <summary>
        /// Branch order matters: counting or a negative rank wins over everything, then zero
        /// points, then rank 0 or a percentile above 100, then percentile display, then plain rank.
        /// For example, Point 500 with Ranking 0 takes the third branch, while Point 0 with Ranking
        /// 3 takes the second.
        /// </summary>
        public string RankText
        {
            get
            {
                var text = string.Empty;

                if (context.InCounting || Ranking < 0)
                {
                    text = "集計中";
                }
                else if (Point == 0)
                {
                    text = "未参加";
                }
                else if (Ranking == 0 || Percentile > 100f)
                {
                    text = "圏外";
                }
                else if (IsPercentile)
                {
                    // The cast truncates, so a Percentile of 12.7 is shown as 12.
                    text = string.Format("上位{0}％", (int)Percentile);
                }
                else
                {
                    text = string.Format("{0:N0}位", Ranking);
                }

                return text;
            }
        }

        public string NextBorderPointText
        {
            get
            {
                // Zero or a negative NextBorderPoint shows a dash; 12345 is formatted with N0
                // group separators, giving 12,345pt in an invariant-style culture.
                var nextBorderPoint = "-";
                if (NextBorderPoint > 0)
                {
                    nextBorderPoint = string.Format("{0:N0}pt", NextBorderPoint);
                }
                return string.Format("次のピリオドランクまであと {0}", nextBorderPoint);
            }
        }
    }

    /// <summary>
    /// Holds the player's delivery progress. Level and Round start at 1, so IsFirstRound is true
    /// before any status response arrives.
    /// </summary>
    public class DeliveryEventUser
    {
        public DeliveryEventUser()
        {
            Point = 0;
            DeliveredCount = 0;
            Level = 1;
            NecessaryCount = 0;
            DeliveryCost = 0;
            IsOpening = false;
            WillShowEnding = false;
            Round = 1;
        }

        public int Point
        {
            get;
            set;
        }

        public int DeliveredCount
        {
            get;
            set;
        }

        public int Level
        {
            get;
            set;
        }

        public int NecessaryCount
        {
            get;
            set;
        }

        public int DeliveryCost
        {
            get;
            set;
        }

        public bool IsOpening
        {
            get;
            set;
        }

        public bool WillShowEnding
        {
            get;
            set;
        }

        public int Round
        {
            get;
            set;
        }

        public bool IsFirstRound
        {
            get
            {
                return Round == 1;
            }
        }

        /// <summary>
        /// Copies five fields from the status response. DeliveryCost, IsOpening and WillShowEnding
        /// keep their previous values here, whereas AddUserDeliveryStatusRequest overwrites all
        /// eight.
        /// </summary>
        public void UpdateDeliveryStatus(API.EventUserDeliveryStatusResponse response)
        {
            Point = response.Point;
            DeliveredCount = response.DeliveredCount;
            Level = response.Level;
            NecessaryCount = response.NecessaryCount;
            Round = response.Round;
        }
    }

    /// <summary>
    /// Sent as EventId on every request this class builds.
    /// </summary>
    public int EventId
    {
        get;
        protected set;
    }

    public string Name
    {
        get;
        protected set;
    }

    public EventType Type
    {
        get;
        protected set;
    }

    public int ChapterId
    {
        get;
        protected set;
    }

    /// <summary>
    /// Like EndAt, CountingEndAt and EventCloseAt, this is converted with TimeTools.TimeAt in every
    /// factory and compared with TimeTools.NowServerTime in State.
    /// </summary>
    public DateTime BeginAt
    {
        get;
        protected set;
    }

    public DateTime EndAt
    {
        get;
        protected set;
    }

    public DateTime CountingEndAt
    {
        get;
        protected set;
    }

    public DateTime EventCloseAt
    {
        get;
        protected set;
    }

    public string HelpUrl
    {
        get;
        protected set;
    }

    /// <summary>
    /// Hours of the day that are compared with DateTime.Hour in State, and whose minimum and
    /// maximum are read in Caution.
    /// </summary>
    public List<int> BreakHours
    {
        get;
        protected set;
    }

    public int DisplayOrder
    {
        get;
        protected set;
    }

    public int DisplayPriority
    {
        get;
        protected set;
    }

    public List<API.PointBonusResponse> PointBonusList
    {
        get;
        protected set;
    }

    /// <summary>
    /// Filled together with PercentileRankingBonusRangeList in one response handler, so the two
    /// lists always come from the same response.
    /// </summary>
    public List<RankingBonusRange> RankingBonusRangeList
    {
        get;
        protected set;
    }

    public List<API.PickupBonusResponse> PickupBonusList
    {
        get;
        protected set;
    }

    public List<API.PointBonusResponse> DeliveryBonusList
    {
        get;
        protected set;
    }

    public List<API.DeliveryLineupResponse> DeliveryGachaLineupList
    {
        get;
        protected set;
    }

    public List<RankingBonusRange> PercentileRankingBonusRangeList
    {
        get;
        protected set;
    }

    public EventCycle EventCycle
    {
        get;
        protected set;
    }

    /// <summary>
    /// Replaced whole by either the self-rankings request or the rank-based request;
    /// RankingsPerPage comes from the same response, and only the rank-based request sets
    /// IsLastPage.
    /// </summary>
    public List<API.RankingResponse> RankingList
    {
        get;
        protected set;
    }

    public int RankingsPerPage
    {
        get;
        protected set;
    }

    public bool IsLastPage
    {
        get;
        protected set;
    }

    public EventUser UserData
    {
        get;
        private set;
    }

    public DeliveryEventUser UserDeliveryData
    {
        get;
        private set;
    }

    /// <summary>
    /// Only CreateDeliveryEvent creates this object; AddDeliverySummaryRequest fills it in place
    /// and does not replace it.
    /// </summary>
    public DeliveryEvent.DeliveryEventSummary DeliverySummary
    {
        get;
        private set;
    }

    /// <summary>
    /// Recomputed from server time on every read. Break is checked only before EndAt, and only when
    /// the current hour is in BreakHours. When EndAt equals TimeTools.Default, the third check
    /// returns Open or Disable without looking at the later times. Example: BeginAt day 1 10:00,
    /// EndAt day 2 10:00, BreakHours {3,4}. At day 2 03:30 the result is Break, at day 1 12:00 it
    /// is Open, and between EndAt and CountingEndAt it is Counting. A cycle event whose cycle is
    /// not enabled reports Disable during its open window.
    /// </summary>
    public EventState State
    {
        get
        {
            var now = TimeTools.NowServerTime;
            if (now < BeginAt)
            {
                return EventState.Pending;
            }
            if (now < EndAt && BreakHours.Contains(now.Hour))
            {
                return EventState.Break;
            }
            if (EndAt == TimeTools.Default || now < EndAt)
            {
                //サイクル機能
                if (EventCycle.IsCycleEvent && EventCycle.Enable == false)
                {
                    return EventState.Disable;
                }
                return EventState.Open;
            }
            if (now < CountingEndAt)
            {
                return EventState.Counting;
            }
            if (now < EventCloseAt)
            {
                return EventState.Closing;
            }
            return EventState.Disable;
        }
    }

    /// <summary>
    /// True for every state except Pending and Disable.
    /// </summary>
    public bool HomeBannerEnable
    {
        get
        {
            return State == EventState.Open || State == EventState.Break ||
                State == EventState.Counting || State == EventState.Closing;
        }
    }

    /// <summary>
    /// Stays empty for Pending and Disable, the same states in which HomeBannerEnable is false.
    /// </summary>
    public string HomeBannerFileName
    {
        get
        {
            var fileName = string.Empty;
            switch (State)
            {
                case EventState.Open:
                    fileName = "open";
                    break;
                case EventState.Break:
                    fileName = "break";
                    break;
                case EventState.Counting:
                    fileName = "counting";
                    break;
                case EventState.Closing:
                    fileName = "closing";
                    break;
            }
            return fileName;
        }
    }

    /// <summary>
    /// Break counts as in session even though the Break caution text tells the player they cannot
    /// play.
    /// </summary>
    public bool InSession
    {
        get
        {
            return State == EventState.Open || State == EventState.Break;
        }
    }

    public bool InCounting
    {
        get
        {
            return State == EventState.Counting;
        }
    }

    public bool InResult
    {
        get
        {
            return State == EventState.Closing;
        }
    }

    /// <summary>
    /// Open gives an empty string. Break can only be reached when the current hour is in
    /// BreakHours, so the list is non-empty when Min and Max run; for BreakHours {3,4} the text
    /// shows 3 and 5, because one hour is added to the maximum.
    /// </summary>
    public string Caution
    {
        get
        {
            string text = string.Empty;

            switch (State)
            {
                case EventState.Pending:
                    text = string.Format("イベントはまだ開催されていません。");
                    break;
                case EventState.Break:
                    text = string.Format("※AM{0}:00〜{1}:00までインターバル中です。プレイすることができません。", BreakHours.Min(), BreakHours.Max() + 1);
                    break;
                case EventState.Counting:
                    text = string.Format("イベントは終了しました。現在ランキング集計中です。");
                    break;
                case EventState.Closing:
                case EventState.Disable:
                    text = string.Format("イベントは終了しました。");
                    break;
            }

            return text;
        }
    }

    /// <summary>
    /// レスポンスを元にオブジェクトを生成
    /// </summary>
    /// <param name="response"></param>
    /// <returns></returns>
    public static EventContext CreateFromResponse(API.EventResponse response)
    {
        // An unknown type string returns null instead of throwing. The default case is reached
        // only if a mapped EventType has no case below.
        if (EventTypeMap.ContainsKey(response.Type))
        {
            switch (EventTypeMap[response.Type])
            {
                case EventType.Ranking:
                    return CreateRankingEvent(response);
                case EventType.Multi:
                    return CreateMultiEvent(response);
                case EventType.Delivery:
                    return CreateDeliveryEvent(response);
                case EventType.Normal:
                    return CreateNormalEvent(response);
                case EventType.ScoreRanking:
                    return CreateScoreRankingEvent(response);
                default://WHEN EventType.None
                    throw new ArgumentOutOfRangeException();
            }
        }
        return null;//WHEN invalid type = none
    }

    /// <summary>
    /// Fills the shared schedule fields, gives the event an EventUser for status and ranking data,
    /// and leaves the delivery holders null.
    /// </summary>
    public static RankingEvent CreateRankingEvent(API.EventResponse response)
    {
        var context = new RankingEvent();
        context.EventId = response.EventId;
        context.Name = response.Name;
        context.Type = EventType.Ranking;
        context.ChapterId = response.ChapterId;
        context.BeginAt = TimeTools.TimeAt(response.BeginAt);
        context.EndAt = TimeTools.TimeAt(response.EndAt);
        context.CountingEndAt = TimeTools.TimeAt(response.CountingEndAt);
        context.EventCloseAt = TimeTools.TimeAt(response.EventCloseAt);
        context.HelpUrl = response.HelpUrl;
        context.DisplayOrder = response.DisplayOrder;
        context.DisplayPriority = response.DisplayPriority;
        // The context was just constructed, so this check only keeps a list that a RankingEvent
        // constructor may already have created.
        if (context.BreakHours == null)
        {
            context.BreakHours = new List<int>();
        }
        // Each hour is cast to int and appended in response order, so any duplicates in the
        // response stay in the list.
        response.BreakHours.ForEach((hour) =>
        {
            context.BreakHours.Add((int)hour);
        });
        response.BreakHours.Distinct();//得られないかもしれない
        context.UserData = new EventUser(context);
        context.UserDeliveryData = null;
        context.DeliverySummary = null;
        //WHEN Cycle Event
        context.EventCycle = new EventCycle(response);
        return context;
    }

    /// <summary>
    /// UserData stays null for this type, so the helpers that write UserData (user status, self
    /// ranking, point bonus progress) need an event from a factory that creates one.
    /// </summary>
    public static MultiEvent CreateMultiEvent(API.EventResponse response)
    {
        var context = new MultiEvent();
        context.EventId = response.EventId;
        context.Name = response.Name;
        context.Type = EventType.Multi;
        context.ChapterId = response.ChapterId;
        context.BeginAt = TimeTools.TimeAt(response.BeginAt);
        context.EndAt = TimeTools.TimeAt(response.EndAt);
        context.CountingEndAt = TimeTools.TimeAt(response.CountingEndAt);
        context.EventCloseAt = TimeTools.TimeAt(response.EventCloseAt);
        context.HelpUrl = response.HelpUrl;
        context.DisplayOrder = response.DisplayOrder;
        context.DisplayPriority = response.DisplayPriority;
        if (response.BreakHours != null)
        {
            // A null list in the response gives an empty BreakHours; otherwise Distinct removes
            // repeated hours.
            context.BreakHours = response.BreakHours.Cast<int>().Distinct().ToList<int>();
        }
        else
        {
            context.BreakHours = new List<int>();
        }
        context.UserData = null;
        context.UserDeliveryData = null;
        context.DeliverySummary = null;
        //WHEN Cycle Event
        context.EventCycle = new EventCycle(response);
        return context;
    }

    /// <summary>
    /// Creates DeliveryEventUser and DeliveryEventSummary, the objects that the delivery request
    /// helpers and GetNextDeliveryBonus write or read; UserData stays null.
    /// </summary>
    public static DeliveryEvent CreateDeliveryEvent(API.EventResponse response)
    {
        var context = new DeliveryEvent();
        context.EventId = response.EventId;
        context.Name = response.Name;
        context.Type = EventType.Delivery;
        context.ChapterId = response.ChapterId;
        context.BeginAt = TimeTools.TimeAt(response.BeginAt);
        context.EndAt = TimeTools.TimeAt(response.EndAt);
        context.CountingEndAt = TimeTools.TimeAt(response.CountingEndAt);
        context.EventCloseAt = TimeTools.TimeAt(response.EventCloseAt);
        context.HelpUrl = response.HelpUrl;
        context.DisplayOrder = response.DisplayOrder;
        context.DisplayPriority = response.DisplayPriority;
        if (response.BreakHours != null)
        {
            context.BreakHours = response.BreakHours.Cast<int>().Distinct().ToList<int>();
        }
        else
        {
            context.BreakHours = new List<int>();
        }
        context.UserData = null;
        context.UserDeliveryData = new DeliveryEventUser();
        context.DeliverySummary = new DeliveryEvent.DeliveryEventSummary();
        //WHEN Cycle Event
        context.EventCycle = new EventCycle(response);
        return context;
    }

    /// <summary>
    /// Same construction as CreateRankingEvent, with an EventUser and no delivery holders.
    /// </summary>
    public static NormalEvent CreateNormalEvent(API.EventResponse response)
    {
        var context = new NormalEvent();
        context.EventId = response.EventId;
        context.Name = response.Name;
        context.Type = EventType.Normal;
        context.ChapterId = response.ChapterId;
        context.BeginAt = TimeTools.TimeAt(response.BeginAt);
        context.EndAt = TimeTools.TimeAt(response.EndAt);
        context.CountingEndAt = TimeTools.TimeAt(response.CountingEndAt);
        context.EventCloseAt = TimeTools.TimeAt(response.EventCloseAt);
        context.HelpUrl = response.HelpUrl;
        context.DisplayOrder = response.DisplayOrder;
        context.DisplayPriority = response.DisplayPriority;
        if (context.BreakHours == null)
        {
            context.BreakHours = new List<int>();
        }
        response.BreakHours.ForEach((hour) =>
        {
            context.BreakHours.Add((int)hour);
        });
        response.BreakHours.Distinct();//得られないかもしれない
        context.UserData = new EventUser(context);
        context.UserDeliveryData = null;
        context.DeliverySummary = null;
        //WHEN Cycle Event
        context.EventCycle = new EventCycle(response);
        return context;
    }

    /// <summary>
    /// Same construction as CreateRankingEvent apart from the subclass and the Type value.
    /// </summary>
    public static ScoreRankingEvent CreateScoreRankingEvent(API.EventResponse response)
    {
        var context = new ScoreRankingEvent();
        context.EventId = response.EventId;
        context.Name = response.Name;
        context.Type = EventType.ScoreRanking;
        context.ChapterId = response.ChapterId;
        context.BeginAt = TimeTools.TimeAt(response.BeginAt);
        context.EndAt = TimeTools.TimeAt(response.EndAt);
        context.CountingEndAt = TimeTools.TimeAt(response.CountingEndAt);
        context.EventCloseAt = TimeTools.TimeAt(response.EventCloseAt);
        context.HelpUrl = response.HelpUrl;
        context.DisplayOrder = response.DisplayOrder;
        context.DisplayPriority = response.DisplayPriority;
        if (context.BreakHours == null)
        {
            context.BreakHours = new List<int>();
        }
        response.BreakHours.ForEach((hour) =>
        {
            context.BreakHours.Add((int)hour);
        });
        response.BreakHours.Distinct();//得られないかもしれない
        context.UserData = new EventUser(context);
        context.UserDeliveryData = null;
        context.DeliverySummary = null;
        //WHEN Cycle Event
        context.EventCycle = new EventCycle(response);
        return context;
    }

    /// <summary>
    /// ユーザーイベントステータスリクエストの追加
    /// </summary>
    /// <param name="requester">Requester.</param>
    protected API.Requester AddUserStatusRequest(API.Requester requester, bool isReload = false)
    {
        // Unless a reload is forced, the request is skipped until server time reaches the
        // NextRequestAt that the previous status response returned. The same requester is returned
        // so calls can be chained.
        if (!isReload && TimeTools.NowServerTime < UserData.NextRequestAt)
        {
            return requester;
        }

        var req = new API.EventUserStatusRequest();
        req.EventId = EventId;

        // The handler runs when the requester's batch delivers this response, and it copies the
        // same nine fields as UpdateUserStatus.
        requester.AddRequest<API.EventUserStatusResponse>(req).Subscribe(response =>
        {
            UserData.Point = response.Point;
            UserData.Ranking = response.Rank;
            UserData.NextRequestAt = TimeTools.TimeAt(response.NextRequestAt);
            UserData.Percentile = response.Percentile;
            UserData.NextBorderPoint = response.NextBorderPoint;
            UserData.TierId = response.TierId;
            UserData.TierName = response.TierName;
            UserData.IsPercentile = response.IsPercentile;
            UserData.Caution = response.Caution;
        });

        return requester;
    }

    /// <summary>
    /// ポイント報酬リクエストの追加
    /// </summary>
    /// <param name="requester">Requester.</param>
    protected API.Requester AddPointBonusesRequest(API.Requester requester, bool isReload = false)
    {
        // A non-null list counts as loaded even when it is empty, so only isReload fetches it
        // again.
        if (!isReload && PointBonusList != null)
        {
            return requester;
        }

        var req = new API.EventPointBonusesRequest();
        req.EventId = EventId;

        requester.AddRequest<API.EventPointBonusesResponse>(req).Subscribe(response =>
        {
            PointBonusList = response.PointBonuses;
        });

        return requester;
    }

    /// <summary>
    /// ランキング報酬リクエストの追加
    /// </summary>
    /// <param name="requester">Requester.</param>
    protected API.Requester AddRankingBonusesRequest(API.Requester requester, bool isReload = false)
    {
        if (!isReload && RankingBonusRangeList != null)
        {
            return requester;
        }

        var req = new API.EventRankingBonusRangesRequest();
        req.EventId = EventId;

        requester.AddRequest<API.EventRankingBonusRangesResponse>(req).Subscribe(response =>
        {
            // Rebuilds the list from the response with capacity set to the response count, then
            // derives the percentile subset, so a reload replaces both lists.
            RankingBonusRangeList = new List<RankingBonusRange>(response.RankingBonusRanges.Count);
            foreach (var responseBonus in response.RankingBonusRanges)
            {
                var bonusRange = new RankingBonusRange(responseBonus);
                RankingBonusRangeList.Add(bonusRange);
            }
            PercentileRankingBonusRangeList = RankingBonusRangeList.Where(range => range.IsPercentile).ToList();
        });

        return requester;
    }

    /// <summary>
    /// ピックアップ報酬リクエストの追加
    /// </summary>
    /// <param name="requester">Requester.</param>
    protected API.Requester AddPickupBonusesRequest(API.Requester requester, bool isReload = false)
    {
        // Cached the same way as the point bonuses: a non-null list is reused unless isReload is
        // set.
        if (!isReload && PickupBonusList != null)
        {
            return requester;
        }

        var req = new API.EventPickupBonusesRequest();
        req.EventId = EventId;

        requester.AddRequest<API.EventPickupBonusesResponse>(req).Subscribe(response =>
        {
            var userService = SingletonMonoBehaviour<UserService>.Instance;

            PickupBonusList = response.PickupBonuses;
        });

        return requester;
    }

    /// <summary>
    /// 自身のランキングリクエストの追加
    /// </summary>
    /// <param name="requester">Requester.</param>
    protected API.Requester AddSelfRankingsRequest(API.Requester requester, bool isReload = false)
    {
        // FetchSelfRankings passes isReload true, so from that path this cache check never stops
        // the request.
        if (!isReload && RankingList != null)
        {
            return requester;
        }

        var req = new API.EventSelfRankingsRequest();
        req.EventId = EventId;

        requester.AddRequest<API.EventSelfRankingsResponse>(req).Subscribe(response =>
        {
            RankingList = response.Rankings;
            RankingsPerPage = response.ItemsPerPage;

            // Copies the player's own point and rank out of the page into UserData.
            UpdateSelfRanking(RankingList);
        });

        return requester;
    }

    /// <summary>
    /// 指定ランク以下のランキングリクエストの追加
    /// </summary>
    /// <param name="requester">Requester.</param>
    /// <param name="rank">Rank.</param>
    protected API.Requester AddRankingsRequest(API.Requester requester, int rank, bool isReload = false)
    {
        // rank is sent as the starting rank of the page. FetchRankings always forces the reload,
        // so any earlier RankingList is replaced.
        if (!isReload && RankingList != null)
        {
            return requester;
        }

        var req = new API.EventRankingsRequest();
        req.EventId = EventId;
        req.Rank = rank;

        requester.AddRequest<API.EventRankingsResponse>(req).Subscribe(response =>
        {
            RankingList = response.Rankings;
            RankingsPerPage = response.ItemsPerPage;
            IsLastPage = response.IsLastPage;
        });

        return requester;
    }

    /// <summary>
    /// リクエストビルダを伴ってキャッシュ付きで取得する
    /// </summary>
    /// <returns>The with cache.</returns>
    /// <param name="requestBuilder">Request builder.</param>
    protected IObservable<EventContext> FetchWithCache(Func<API.Requester> requestBuilder)
    {
        // The builder runs only when the observable is subscribed, so the cache checks in the Add
        // helpers use the state at subscribe time. If nothing was queued, this context is emitted
        // once with no network call. Otherwise the batch is started; each value emits this
        // context, and errors and completion are forwarded.
        return Observable.Create<EventContext>(observer =>
        {
            var requester = requestBuilder();

            if (requester == null || requester.HasRequest == false)
            {
                observer.OnNext(this);
                observer.OnCompleted();
                return null;
            }
            return requester.StartAsObservable().Subscribe(
                _ => observer.OnNext(this),
                e => observer.OnError(e),
                () => observer.OnCompleted()
            );
        });
    }

    /// <summary>
    /// ユーザーイベント状態の要求
    /// </summary>
    public IObservable<EventContext> FetchUserStatus(bool isReload = false)
    {
        // The status and point bonus requests share one requester, so both go out as one batch,
        // and either can be skipped by its own cache rule.
        return FetchWithCache(() =>
        {
            var requester = new API.Requester();

            AddUserStatusRequest(requester, isReload);
            AddPointBonusesRequest(requester, isReload);

            return requester;
        });
    }

    /// <summary>
    /// ポイント報酬リストの要求
    /// </summary>
    public IObservable<EventContext> FetchPointBonuses(bool isReload = false)
    {
        return FetchWithCache(() =>
        {
            var requester = new API.Requester();

            AddPointBonusesRequest(requester, isReload);

            return requester;
        });
    }

    /// <summary>
    /// ランキング報酬リストの要求
    /// </summary>
    public IObservable<EventContext> FetchRankingBonuses(bool isReload = false)
    {
        return FetchWithCache(() =>
        {
            var requester = new API.Requester();

            AddRankingBonusesRequest(requester, isReload);

            return requester;
        });
    }

    /// <summary>
    /// ピックアップ報酬リストの要求
    /// </summary>
    public IObservable<EventContext> FetchPickupBonuses(bool isReload = false)
    {
        return FetchWithCache(() =>
        {
            var requester = new API.Requester();

            AddPickupBonusesRequest(requester, isReload);

            return requester;
        });
    }

    /// <summary>
    /// ランキングリストの要求
    /// </summary>
    public IObservable<EventContext> FetchSelfRankings(bool isReload = false)
    {
        return FetchWithCache(() =>
        {
            var requester = new API.Requester();

            // Rankings are always reloaded, while ranking bonuses stay cached unless isReload is
            // set.
            AddSelfRankingsRequest(requester, isReload: true);
            AddRankingBonusesRequest(requester, isReload);

            return requester;
        });
    }

    /// <summary>
    /// 指定ランクのランキングリストの要求
    /// </summary>
    public IObservable<EventContext> FetchRankings(int ranking, bool isReload = false)
    {
        return FetchWithCache(() =>
        {
            var requester = new API.Requester();

            // The ranking page is always refetched for the given rank, and the bonus ranges follow
            // the caller's isReload.
            AddRankingsRequest(requester, ranking, isReload: true);
            AddRankingBonusesRequest(requester, isReload);

            return requester;
        });
    }

    /// <summary>
    /// Applies a ranking point response to UserData with the same field mapping as the status
    /// request, including NextRequestAt, which controls when the next status request may be sent.
    /// </summary>
    public void UpdateUserStatus(API.RankingPointResponse response)
    {
        UserData.Point = response.Point;
        UserData.Ranking = response.Rank;
        UserData.NextRequestAt = TimeTools.TimeAt(response.NextRequestAt);
        UserData.Percentile = response.Percentile;
        UserData.NextBorderPoint = response.NextBorderPoint;
        UserData.TierId = response.TierId;
        UserData.TierName = response.TierName;
        UserData.IsPercentile = response.IsPercentile;
        UserData.Caution = response.Caution;
    }

    public void UpdateSelfRanking(List<API.RankingResponse> rankings)
    {
        // Matches the page entries against the current player's id; Find returns the first match.
        var userId = SingletonMonoBehaviour<UserService>.Instance.Player.Id;
        var selfRanking = rankings.Find(ranking => ranking.UserId == userId);

        // When the player is not on this page, UserData keeps its earlier point and rank.
        if (selfRanking != null)
        {
            UserData.Point = selfRanking.Point;
            UserData.Ranking = selfRanking.Rank;
        }
    }

    /// <summary>
    /// 直近の次ポイント報酬を取得
    /// ポイント報酬獲得済みでなければ1つ目のポイント報酬
    /// </summary>
    /// <returns>The next point bonus.</returns>
    public API.PointBonusResponse GetNextPointBonus()
    {
        // Returns null until the list is loaded.
        if (PointBonusList == null)
        {
            return null;
        }

        // Returns the first entry, in list order, whose threshold is above the player's points.
        // With thresholds 100, 300, 500 and 250 points the result is the 300 entry.
        foreach (var bonus in PointBonusList)
        {
            if (UserData.Point < bonus.NecessaryPoint)
            {
                return bonus;
            }
        }

        // When every threshold is met, for example 600 points against the list above, the last
        // entry is returned.
        return PointBonusList[PointBonusList.Count - 1];
    }

    public bool IsReceivedAllPointBonuses()
    {
        // An unloaded list reports false.
        if (PointBonusList == null)
        {
            return false;
        }

        // Only the last entry's threshold is compared; with 500 points and a last threshold of
        // 500, the result is true.
        return UserData.Point >= PointBonusList[PointBonusList.Count - 1].NecessaryPoint;
    }

    /// <summary>
    /// 配達報酬リクエストの追加
    /// </summary>
    /// <param name="requester">Requester.</param>
    protected API.Requester AddDeliveryBonusesRequest(API.Requester requester, bool isReload = false)
    {
        // A non-null list is reused unless isReload is set.
        if (!isReload && DeliveryBonusList != null)
        {
            return requester;
        }

        var req = new API.EventDeliveryBonusesRequest();
        req.EventId = EventId;

        requester.AddRequest<API.EventDeliveryBonusesResponse>(req).Subscribe(response =>
        {
            DeliveryBonusList = response.DeliveryBonuses;
        });

        return requester;
    }

    /// <summary>
    /// ユーザー配達状態リクエストの追加
    /// </summary>
    /// <param name="requester">Requester.</param>
    protected API.Requester AddUserDeliveryStatusRequest(API.Requester requester, bool isReload = false)
    {
        // No cache here: the request is queued only when isReload is true, and
        // FetchUserDeliveryStatus always passes true.
        if (!isReload)
        {
            return requester;
        }

        var req = new API.EventUserDeliveryStatusRequest();
        req.EventId = EventId;

        // Writes into the DeliveryEventUser created by CreateDeliveryEvent and overwrites all
        // eight fields.
        requester.AddRequest<API.EventUserDeliveryStatusResponse>(req).Subscribe(response =>
        {
            UserDeliveryData.Point = response.Point;
            UserDeliveryData.DeliveredCount = response.DeliveredCount;
            UserDeliveryData.Level = response.Level;
            UserDeliveryData.NecessaryCount = response.NecessaryCount;
            UserDeliveryData.DeliveryCost = response.DeliveryCost;
            UserDeliveryData.IsOpening = response.IsOpening;
            UserDeliveryData.WillShowEnding = response.WillShowEnding;
            UserDeliveryData.Round = response.Round;
        });

        return requester;
    }

    /// <summary>
    /// 配達イベントサマリーの取得
    /// </summary>
    /// <param name="requester">Requester.</param>
    protected API.Requester AddDeliverySummaryRequest(API.Requester requester, bool isReload = false)
    {
        // A non-null DeliverySummary.Description is treated as loaded; DeliverySummary itself
        // exists only on delivery events.
        if (!isReload && DeliverySummary.Description != null)
        {
            return requester;
        }

        var req = new API.DeliveryEventSummaryRequest();
        req.EventId = EventId;

        requester.AddRequest<API.DeliveryEventSummaryResponse>(req).Subscribe(response =>
        {

            DeliverySummary.DeliveryItemId = response.DeliveryItemId;
            DeliverySummary.DeliveryItemName = response.DeliveryItemName;
            DeliverySummary.DeliveryitemUnitName = response.DeliveryItemUnitName;
            // Both lists are cleared before they are refilled, so a reload replaces the entries
            // instead of appending to them.
            DeliverySummary.NavigatorList.Clear();
            DeliverySummary.EventStoryList.Clear();

            foreach (API.NavigatorResponse navRes in response.Navigators)
            {
                var navigatorList = new DeliveryEvent.DeliveryEventSummary.Navigator(navRes);
                DeliverySummary.NavigatorList.Add(navigatorList);
            }
            foreach (API.EventStoryResponse storyRes in response.Stories)
            {
                var eventStory = new DeliveryEvent.DeliveryEventSummary.EventStory(storyRes);
                DeliverySummary.EventStoryList.Add(eventStory);
            }
        });

        return requester;
    }

    /// <summary>
    /// Always queued with no cache check, so each call sends one delivery of count items.
    /// </summary>
    protected API.Requester AddExecuteDeliveryRequest(API.Requester requester, int count, DeliveryEventAnimation.Parameter parameter)
    {
        var req = new API.ExecuteDeliveryRequest();
        req.EventId = EventId;
        req.Count = count;

        requester.AddRequest<API.ExecuteDeliveryResponse>(req).Subscribe(response =>
        {
            // New and updated units, items, user values and regalia from the response are applied
            // through UserService before the delivery status and animation parameter are updated.
            var units = SingletonMonoBehaviour<UserService>.Instance.AddUnitsFromResponses(response.NewUnits);
            SingletonMonoBehaviour<UserService>.Instance.UpdateItemsFromResponses(response.NewItems);
            SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Updates);
            SingletonMonoBehaviour<UserService>.Instance.UpdateUnitsFromResponses(response.UpdatedUnits);
            SingletonMonoBehaviour<UserService>.Instance.UpdateRegaliaFromResponse(response.NewRegalias);

            UserDeliveryData.UpdateDeliveryStatus(response.DeliveryStatus);
            // The results go into the caller's parameter object, not into this context.
            parameter.Results = response.Results;
            // The parameter keeps its previous DeliveryBonusList when the response has no bonuses;
            // this context's own DeliveryBonusList is never touched here.
            if (response.DeliveryBonuses != null)
            {
                parameter.DeliveryBonusList = response.DeliveryBonuses;
            }
        });

        return requester;
    }

    /// <summary>
    /// 配達ギャフチャ詳細リクエストの追加
    /// </summary>
    /// <param name="requester">Requester.</param>
    protected API.Requester AddDeliveryGachaDetailRequest(API.Requester requester, bool isReload = false)
    {
        // A non-null lineup list is reused unless isReload is set.
        if (!isReload && DeliveryGachaLineupList != null)
        {
            return requester;
        }

        var req = new API.DeliveryGachaDetailRequest();
        req.EventId = EventId;

        requester.AddRequest<API.DeliveryGachaDetailResponse>(req).Subscribe(response =>
        {
            DeliveryGachaLineupList = response.Lineups;
        });

        return requester;
    }

    /// <summary>
    /// ユーザー配達状態の要求
    /// </summary>
    public IObservable<EventContext> FetchUserDeliveryStatus(bool isReload = false)
    {
        return FetchWithCache(() =>
        {
            var requester = new API.Requester();

            // Delivery status is always refreshed, while bonuses and summary follow their cache
            // rules.
            AddUserDeliveryStatusRequest(requester, isReload: true);
            AddDeliveryBonusesRequest(requester, isReload);
            AddDeliverySummaryRequest(requester, isReload);

            return requester;
        });
    }
    /// <summary>
    /// 配達報酬リストの要求
    /// </summary>
    public IObservable<EventContext> FetchDeliveryBonuses(bool isReload = false)
    {
        // Only the delivery bonus list is requested, following its cache rule.
        return FetchWithCache(() =>
        {
            var requester = new API.Requester();

            AddDeliveryBonusesRequest(requester, isReload);

            return requester;
        });
    }

    /// <summary>
    /// 配達ギャフチャ詳細リストの要求
    /// </summary>
    public IObservable<EventContext> FetchDeliveryGachaDetail(bool isReload = false)
    {
        // Only the gacha lineup is requested, following its cache rule.
        return FetchWithCache(() =>
        {
            var requester = new API.Requester();

            AddDeliveryGachaDetailRequest(requester, isReload);

            return requester;
        });
    }

    public IObservable<UniRx.Unit> ShowEventStoryAsync(int storyId)
    {
        // Sends the read-story request, prepares the returned story, loads the tip resources,
        // hides the loading screen and plays the story with the back key locked. It then resumes
        // this event's BGM, unlocks the back key and completes. The AsyncSubject holds the result,
        // so the observer receives it even if playback finishes before the subscription is
        // connected.
        return Observable.Create<UniRx.Unit>(observer =>
        {
            var ao = new AsyncSubject<UniRx.Unit>();

            var req = new API.ReadDeliveryStoryRequest();
            req.EventId = EventId;
            req.StoryId = storyId;

            var dispo1 = API.Requester.StartWithAsObservable<API.ReadDeliveryStoryResponse>(req)
                .Subscribe(
                    response =>
                    {
                        SingletonMonoBehaviour<StoryService>.Instance.Prepare(response.Story);
                        SingletonMonoBehaviour<ResourceService>.Instance.Fetch(LoadingManager.Param.Tips).Done(() =>
                        {
                            SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
                            // The back key is locked during playback and unlocked only in the Play
                            // completion handler below.
                            SingletonMonoBehaviour<BackKeyService>.Instance.Lock(BackKeyLayer.Loading);
                            SingletonMonoBehaviour<StoryService>.Instance.Play().Done(() =>
                            {
                                Page.ResumeBGM(EventBgmName);
                                SingletonMonoBehaviour<BackKeyService>.Instance.Unlock(BackKeyLayer.Loading);
                                ao.OnNext(UniRx.Unit.Default);
                                ao.OnCompleted();
                            });
                        });
                    },
                    e => ao.OnError(e)
                );

            // Disposing the result disposes both the request subscription and the observer's
            // subscription to the subject.
            return StableCompositeDisposable.Create(dispo1, ao.Subscribe(observer));
        });
    }

    public IObservable<EventContext> ExecuteDelivery(int count, DeliveryEventAnimation.Parameter parameter)
    {
        // Goes through FetchWithCache, but a request is always queued here, so every subscription
        // performs a delivery and then emits this context.
        return FetchWithCache(() =>
        {
            var requester = new API.Requester();

            AddExecuteDeliveryRequest(requester, count, parameter);

            return requester;
        });
    }

    public List<API.PointBonusResponse> DeliveryBonusListByRound()
    {
        // Round 1 uses the entries tagged round 1, and every later round uses the entries tagged
        // above round 1.
        if (UserDeliveryData.IsFirstRound)
        {
            return DeliveryBonusByFirstRound();
        }
        else
        {
            return DeliveryBonusByMultipleRound();
        }
    }

    public List<API.PointBonusResponse> DeliveryBonusByFirstRound()
    {
        return DeliveryBonusList.Where(bonus => bonus.Round == 1).ToList();
    }

    public List<API.PointBonusResponse> DeliveryBonusByMultipleRound()
    {
        return DeliveryBonusList.Where(bonus => bonus.Round > 1).ToList();
    }


    /// <summary>
    /// 直近の次配達報酬を取得
    /// 配達報酬獲得済みでなければ1つ目の配達報酬
    /// </summary>
    /// <returns>The next point bonus.</returns>
    public API.PointBonusResponse GetNextDeliveryBonus()
    {
        var deliveryBonusList = DeliveryBonusListByRound();
        // In the first round, the first entry whose threshold is above the delivered count is
        // returned, and null when all are reached.
        if (UserDeliveryData.IsFirstRound)
        {
            foreach (var bonus in DeliveryBonusByFirstRound())
            {
                if (UserDeliveryData.DeliveredCount < bonus.NecessaryPoint)
                {
                    return bonus;
                }
            }
        }
        else
        {
            // In later rounds, progress is counted past the last first-round threshold and wraps
            // at the last multi-round threshold, which works as a remainder. Example: last
            // first-round threshold 100, last multi-round threshold 50 and 230 delivered give diff
            // 130; 130/50 is 2 in integer division, so calc is 130 - 100 = 30.
            var diff = UserDeliveryData.DeliveredCount - DeliveryBonusByFirstRound().Last().NecessaryPoint;
            var calc = (diff - (diff / DeliveryBonusByMultipleRound().Last().NecessaryPoint) * DeliveryBonusByMultipleRound().Last().NecessaryPoint);
            // The first multi-round entry with a threshold above calc is returned; with calc 30
            // and thresholds 20, 40, 50 the result is the 40 entry.
            foreach (var bonus in deliveryBonusList)
            {
                if (calc < bonus.NecessaryPoint)
                {
                    return bonus;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// 総合ランキング画面を表示する。
    /// </summary>
    public virtual bool HasRankingResult
    {
        // The base class reports no overall ranking result, and subclasses can override it.
        get { return false; }
    }

    /// <summary>
    /// クエスト画面に遷移する際に、必要であればMyPageManagerのイベントパネル表示状態とEventContext.Nameを書き換える。
    /// </summary>
    /// <param name="manager"></param>
    /// <param name="gameType"></param>
    /// <param name="area"></param>
    public virtual void ChangeAfterQuestPage(MyPageManager manager, Battle.GameType gameType, Area area)
    {
    }

    /// <summary>
    /// イベント背景画像の名前を取得
    /// </summary>
    /// <value>The name of the back.</value>
    public virtual string EventBackgroundName
    {
        get
        {
            // Built from ChapterId; for example, ChapterId 12 gives Quest/BG12.
            return string.Format("Quest/BG{0}", ChapterId);
        }
    }

    /// <summary>
    ///イベントトップのBGM
    /// </summary>
    /// <value>The name of the back.</value>
    public virtual string EventBgmName
    {
        get
        {
            // ShowEventStoryAsync also uses this name to resume the event BGM after a story ends.
            return PageBgm.EventByChapterId(ChapterId);
        }
    }

    public virtual string DistributionDataName
    {
        get
        {
            // The base class has no distribution data name, and subclasses can override it.
            return null;
        }
    }
}
