/*
 * Holds a client-side model of one guild, filled from server responses and kept in step with the
 * shared UserService singleton. FromGuildResponse copies the scalar fields and merges facilities,
 * while UpdateGuildMembers and FromGuildBattleFieldResponse replace the member and battle-field
 * lists. Each network method builds an API.Requester with a single request, attaches Done and Fail
 * handlers that settle a Deferred, starts the request and returns the promise at once. Facility
 * getters need FacilityMap to be filled first, and IsGuildBattleEdit is worked out again from the
 * clock on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Guild
{
    /// <summary>
    /// IsFullMember compares the stored MembersCount against this, not the length of the member
    /// list.
    /// </summary>
    public static readonly int CAPACITY = 20;
    public static readonly int SUB_MASTER_CAPACITY = 4;
    public static readonly int MAX_BASE_ART_COUNT = 3;
    /// <summary>
    /// MaxArtShareCount starts from this value and adds one for each member beyond the first.
    /// </summary>
    public static readonly int MAX_MASTER_ART_SHARE_COUNT = 3;
    public static readonly int MAX_ART_SHARE_COUNT = 1;

    /// <summary>
    /// Labels keyed by play style; PlayStyleDisplayString indexes this directly, so a
    /// GuildPlayStyle cast from an int outside 1 to 4 throws KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<PlayStyle, string> PlayStyleDisplayStringMap = new Dictionary<PlayStyle, string>
    { 
        { PlayStyle.Soft, "まったり" },
        { PlayStyle.Normal, "ぼちぼち" },
        { PlayStyle.Hard, "こつこつ" },
        { PlayStyle.VeryHard, "がっつり" }
    };

    /// <summary>
    /// Keys run from 1 to 7; any other RealmId makes RealmDisplayString throw KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<int, string> RealmDisplayStringMap = new Dictionary<int, string>
    { 
        { 1, "ヒューマレルム" },
        { 2, "スペアレルム" },
        { 3, "アニマルレルム" },
        { 4, "ブラッドレルム" },
        { 5, "スカイレルム" },
        { 6, "ヘルレルム" },
        { 7, "無所属" }
    };

    /// <summary>
    /// Both bool keys are present, so NeedAuthDisplayString always finds an entry.
    /// </summary>
    public static readonly Dictionary<bool, string> NeedAuthDisplayStringMap = new Dictionary<bool, string>
    { 
        { true, "手動承認" },
        { false, "自動承認" }
    };

    public static readonly Dictionary<bool, string> RecruitDisplayStringMap = new Dictionary<bool, string>
    { 
        { true, "メンバー募集する" },
        { false, "メンバー募集しない" }
    };

    /// <summary>
    /// Filled and merged by PrepareFacilityFromGuildFacilityResponse; Clone hands the same
    /// dictionary instance to the copy.
    /// </summary>
    public Dictionary<GuildFacility.Type, GuildFacility> FacilityMap = new Dictionary<GuildFacility.Type, GuildFacility>();
    /// <summary>
    /// Stays null until the Members setter receives a non-null list.
    /// </summary>
    List<GuildMember> members;
    List<GuildBattleField> guildBattleFieldList;
    /// <summary>
    /// Overwritten by SetIsGuildBattleEdit each time IsGuildBattleEdit is read.
    /// </summary>
    bool isGuildBattleEdit = true;
    GuildBattleResult guildBattleResult;

    public Guild()
    {
    }

    public Guild(API.GuildResponse res)
    {
        FromGuildResponse(res);
    }

    public bool IsSubscribed
    {
        get
        {
            // Reads the singleton's subscription list, which SendSubscription and
            // SendCancelSubscription change on success.
            return SingletonMonoBehaviour<UserService>.Instance.SubscriptionGuildIds.Exists(id => id == Id);
        }
    }

    public bool IsScout
    {
        get
        {
            return Invitation != null;
        }
    }

    public GuildInvitationInformation Invitation
    {
        get;
        set;
    }

    public bool IsFullMember
    {
        get
        {
            // MembersCount can come straight from a guild response before any member list is
            // fetched, so this can be true while Members is null.
            return MembersCount >= CAPACITY;
        }
    }

    public int SubMastersCount
    {
        get
        {
            // Before any member fetch the list is null; the count is then 0 instead of an
            // exception.
            if (Members == null)
            {
                return 0;
            }
            return Members.Count(member => member.Role == GuildMemberRole.SubMaster);
        }
    }

    public int MaxArtShareCount
    {
        get
        {
            // Example: with 5 members the result is 3 + 5 - 1 = 7; with MembersCount still 0 it is
            // 2.
            return MAX_MASTER_ART_SHARE_COUNT + MembersCount - 1;
        }
    }

    public string PlayStyleDisplayString
    {
        get
        {
            return PlayStyleDisplayStringMap[GuildPlayStyle];
        }
    }

    public string RealmDisplayString
    {
        get
        {
            return RealmDisplayStringMap[RealmId];
        }
    }

    public string NeedAuthDisplayString
    {
        get
        {
            return NeedAuthDisplayStringMap[NeedAuth];
        }
    }

    public string RecruitingDisplayString
    {
        get
        {
            return RecruitDisplayStringMap[Recruiting];
        }
    }

    public int Id
    {
        get;
        set;
    }

    public GuildMember Master
    {
        get;
        set;
    }

    public int MembersCount
    {
        get;
        set;
    }

    public string Name
    {
        get;
        set;
    }

    public bool NeedAuth
    {
        get;
        set;
    }

    public PlayStyle GuildPlayStyle
    {
        get;
        set;
    }

    public int GuildRank
    {
        get;
        set;
    }

    public int RealmId
    {
        get;
        set;
    }

    public string Memo
    {
        get;
        set;
    }

    public bool Recruiting
    {
        get;
        set;
    }

    public int NameUpdatableAt
    {
        get;
        set;
    }

    public List<GuildMember> Members
    {
        get
        {
            return members;
        }
        set
        {
            // A null assignment is dropped, so the previous list and MembersCount both remain.
            if (value != null)
            {
                // Keeps MembersCount equal to the list length, replacing any count taken from a
                // guild response.
                MembersCount = value.Count;
                members = value;
            }
        }
    }

    public int Rating
    {
        get;
        set;
    }

    public string RankName
    {
        get;
        set;
    }

    public int CurrentSuccessiveWinCount
    {
        get;
        set;
    }

    public int MaxSuccessiveWinCount
    {
        get;
        set;
    }

    public GuildFacility Blacksmith
    {
        get
        {
            // The indexer throws KeyNotFoundException if no facility of this type was merged in;
            // the other three facility getters behave the same.
            return FacilityMap [GuildFacility.Type.Blacksmith];
        }
    }

    public GuildFacility DiningRoom
    {
        get
        {
            return FacilityMap [GuildFacility.Type.DiningRoom];
        }
    }

    public GuildFacility StrongBox
    {
        get
        {
            return FacilityMap [GuildFacility.Type.StrongBox];
        }
    }

    public GuildFacility TrainingRoom
    {
        get
        {
            return FacilityMap [GuildFacility.Type.TrainingRoom];
        }
    }

    public List<GuildBattleField> GuildBattleFieldList
    {
        get
        {
            if (guildBattleFieldList == null)
            {
                // Created on first use so callers and the battle-field methods never see null.
                guildBattleFieldList = new List<GuildBattleField>();
            }
            return guildBattleFieldList;
        }
    }

    public GuildBattleResult GuildBattleResult
    {
        get
        {
            return this.guildBattleResult;
        }
        set
        {
            this.guildBattleResult = value;
        }
    }

    public bool IsGuildBattleEdit
    {
        get
        {
            // Recomputed on each read because the current battle field depends on the clock.
            SetIsGuildBattleEdit();
            return isGuildBattleEdit;
        }
    }

    public float FacilityAttackRateBonus
    {
        get
        {
            // Looks up the master data for the blacksmith's current level and returns its
            // EnhanceRate; the dining-room bonus below works the same way.
            var currentLevel = Blacksmith.CurrentLevel;
            var master = Blacksmith.GetMaster(currentLevel);
            return master.EnhanceRate;
        }
    }

    public float FacilityHpRateBonus
    {
        get
        {
            var currentLevel = DiningRoom.CurrentLevel;
            var master = DiningRoom.GetMaster(currentLevel);
            return master.EnhanceRate;
        }
    }

    /// <summary>
    /// Overwrites the scalar fields and wraps Master in a new GuildMember, but does not touch
    /// Members; facilities are merged, so types missing from the response keep their earlier
    /// values.
    /// </summary>
    public void FromGuildResponse(API.GuildResponse res)
    {
        Id = res.Id;
        Master = new GuildMember(res.Master);
        MembersCount = res.MembersCount;
        Name = res.Name;
        NeedAuth = res.NeedAuth;
        GuildPlayStyle = (PlayStyle)res.PlayStyle;
        GuildRank = res.Rank;
        RealmId = res.RealmId;
        Memo = res.Memo;
        Recruiting = res.Recruiting;
        NameUpdatableAt = res.NameUpdatableAt;
        if (res.Facilities != null)
        {
            res.Facilities.ForEach(PrepareFacilityFromGuildFacilityResponse);
        }
        Rating = res.Rating;
        // A null RankName in the response keeps the existing name.
        if (res.RankName != null)
        {
            RankName = res.RankName;
        }
        CurrentSuccessiveWinCount = res.CurrentSuccessiveWinCount;
        MaxSuccessiveWinCount = res.MaxSuccessiveWinCount;
    }

    public void FromGuildBattleFieldResponse(List<API.GuildBattleFieldResponse> res)
    {
        // A null list leaves the current fields alone; an empty list clears them.
        if (res != null)
        {
            GuildBattleFieldList.Clear();
            foreach (var battleFieldRes in res)
            {
                GuildBattleField field = new GuildBattleField();
                field.UpdateFromResponse(battleFieldRes);
                GuildBattleFieldList.Add(field);
            }
        }
    }

    /// <summary>
    /// Editing is allowed unless the current field is in the Battle phase; with no field at all it
    /// is allowed. A phase not listed in the switch leaves the previous value.
    /// </summary>
    void SetIsGuildBattleEdit()
    {
        GuildBattleField field = GetNowGuildBattleField();
        if(field == null)
        {
            isGuildBattleEdit = true;
            return;
        }

        GuildBattlePhase phase = field.GetGuildBattlePhase();
        switch(phase)
        {
        case GuildBattlePhase.None:
        case GuildBattlePhase.Matching:
        case GuildBattlePhase.Totaling:
        case GuildBattlePhase.Finished:
            {
                    isGuildBattleEdit = true;
            }
            break;

        case GuildBattlePhase.WaitBattle:
            {
                    isGuildBattleEdit = true;
            }
            break;

        case GuildBattlePhase.Battle:
            {
                    isGuildBattleEdit = false;
            }
            break;
            }
    }

    GuildBattlePhase GetGuildBattlePhase()
    {
        GuildBattleField field = GetNowGuildBattleField();
        if(field == null)
        {
            // No current field is reported as None instead of null.
            return GuildBattlePhase.None;
        }
        return field.GetGuildBattlePhase();
    }

    /// <summary>
    /// Returns the first field whose half-open span [BeginAt, EndAt) contains now, otherwise the
    /// last field if it is finished, otherwise the first; an empty list gives null. Example: fields
    /// [100,200) and [300,400) at time 250 match no span, so the second is returned if finished,
    /// else the first.
    /// </summary>
    public GuildBattleField GetNowGuildBattleField()
    {
        long unixTime = TimeTools.UnixTime();

        foreach(GuildBattleField field in GuildBattleFieldList)
        {
            // At exactly EndAt a field no longer counts as current.
            if(field.BeginAt <= unixTime && unixTime < field.EndAt)
            {
                return field;
            }
        }

        if (GuildBattleFieldList.Count > 0)
        {
            if (GuildBattleFieldList[GuildBattleFieldList.Count - 1].IsFinished)
            {
                return GuildBattleFieldList[GuildBattleFieldList.Count - 1];
            }
            return GuildBattleFieldList[0];
        }
        return null;
    }

    /// <summary>
    /// An existing entry is updated in place, so references already held to that GuildFacility see
    /// the new values.
    /// </summary>
    public void PrepareFacilityFromGuildFacilityResponse(API.GuildFacilityResponse res)
    {
        GuildFacility facility = new GuildFacility(res);
        if (FacilityMap.ContainsKey(facility.FacilityType))
        {
            FacilityMap [facility.FacilityType].UpdateFromFacility(facility);
        }
        else
        {
            FacilityMap.Add(facility.FacilityType, facility);
        }
    }

    /// <summary>
    /// On success removes this Id from the singleton's subscription list before resolving; failure
    /// only rejects.
    /// </summary>
    public Promises.Promise SendCancelSubscription()
    {
        var promise = new Promises.Deferred();
        var req = new API.Requester();

        var apireq = new API.GuildCancelSubscriptionRequest();
        apireq.Id = Id;

        req.Add(apireq).Done((res) =>
        {
            SingletonMonoBehaviour<UserService>.Instance.SubscriptionGuildIds.Remove(Id);
            promise.Resolve();
        })
        .Fail(() =>
        {
            promise.Reject();
        });

        // Started only after both handlers are attached, so a quick reply still reaches them.
        req.Start();
        return promise;
    }

    public Promises.Promise SendSubscription()
    {
        var promise = new Promises.Deferred();
        var req = new API.Requester();

        var apireq = new API.GuildSubscriptionRequest();
        apireq.Id = Id;

        req.Add(apireq).Done((res) =>
        {
            SingletonMonoBehaviour<UserService>.Instance.SubscriptionGuildIds.Add(Id);
            promise.Resolve();
        })
        .Fail(() =>
        {
            promise.Reject();
        });

        req.Start();
        return promise;
    }

    /// <summary>
    /// Joins directly: on success the response's guild becomes the user's current guild, the
    /// player's GuildJoinableAt is updated, the promise resolves and the guild category page is
    /// prepared.
    /// </summary>
    public Promises.Promise SendSubscriptionWithoutAuth()
    {
        var promise = new Promises.Deferred();
        var req = new API.Requester();

        var apireq = new API.GuildSubscriptionWithoutAuthRequest();
        apireq.Id = Id;

        req.Add(apireq).Done((res) =>
        {
            // Relies on the reply being a GuildSubscriptionWithoutAuthResponse; otherwise response
            // is null and the next line throws.
            var response = res as API.GuildSubscriptionWithoutAuthResponse;
            var guild = new Guild(response.Guild);

            SingletonMonoBehaviour<UserService>.Instance.Guild = guild;
            SingletonMonoBehaviour<UserService>.Instance.Player.GuildJoinableAt = response.GuildJoinableAt;
            promise.Resolve();
            Page.manager.PrepareGuildCategoryPage();
        })
        .Fail(() =>
        {
            promise.Reject();
        });

        req.Start();
        return promise;
    }

    /// <summary>
    /// Shallow copy: Master, Members, Invitation and FacilityMap are shared with this instance,
    /// while battle fields and GuildBattleResult are not copied, so the clone gets an empty field
    /// list and a null result.
    /// </summary>
    public Guild Clone()
    {
        var guild = new Guild();
        guild.Id = Id;
        guild.Master = Master;
        guild.MembersCount = MembersCount;
        guild.Name = Name;
        guild.NeedAuth = NeedAuth;
        guild.GuildPlayStyle = GuildPlayStyle;
        guild.GuildRank = GuildRank;
        guild.RankName = RankName;
        guild.RealmId = RealmId;
        // When Members is non-null the setter replaces the MembersCount copied above with the list
        // length.
        guild.Members = Members;
        guild.Invitation = Invitation;
        guild.FacilityMap = FacilityMap;
        guild.Memo = Memo;
        guild.Recruiting = Recruiting;
        guild.NameUpdatableAt = NameUpdatableAt;
        guild.Rating = Rating;
        guild.CurrentSuccessiveWinCount = CurrentSuccessiveWinCount;
        guild.MaxSuccessiveWinCount = MaxSuccessiveWinCount;
        return guild;
    }

    /// <summary>
    /// Sends this instance's settings with no guild Id; on success the new NameUpdatableAt is
    /// written into the singleton's current guild rather than into this instance.
    /// </summary>
    public Promises.Promise UpdateSetting()
    {
        var promise = new Promises.Deferred();
        var req = new API.Requester();

        var apireq = new API.GuildUpdateSettingRequest();
        apireq.Name = Name;
        apireq.PlayStyle = (int)GuildPlayStyle;
        apireq.NeedAuth = NeedAuth;
        apireq.Memo = Memo;
        apireq.Recruiting = Recruiting;

        req.Add(apireq).Done((res) =>
        {
            // Done can run while the requester still carries an error flag; that case rejects
            // instead of resolving.
            if(req.HasError == false)
            {
                var response = res as API.GuildUpdateSettingResponse;
                SingletonMonoBehaviour<UserService>.Instance.Guild.NameUpdatableAt = response.NameUpdatableAt;
                promise.Resolve();
            }else
            {
                promise.Reject();
            }
        })
        .Fail(() =>
        {
            promise.Reject();
        });

        req.Start();
        return promise;
    }

    public Promises.Promise FetchGuildMembers()
    {
        var promise = new Promises.Deferred();
        var req = new API.Requester();

        var apireq = new API.GuildMembersRequest();
        apireq.Id = Id;

        // Replaces Members with the fetched list, which also resets MembersCount to its length.
        req.Add(apireq).Done((res) =>
        {
            var response = res as API.GuildMembersResponse;
            UpdateGuildMembers(response.Members);
            promise.Resolve();
        })
        .Fail(() =>
        {
            promise.Reject();
        });

        req.Start();
        return promise;
    }

    public Promises.Promise FetchAllInfo()
    {
        var promise = new Promises.Deferred();
        var req = new API.Requester();

        var apireq = new API.GuildAllInfoRequest();
        apireq.Id = Id;

        // Order matters: members are applied after the guild fields, so MembersCount ends up as
        // the fetched list length rather than the response's count.
        req.Add(apireq).Done((res) =>
        {
            var response = res as API.GuildAllInfoResponse;
            FromGuildResponse(response.Guild);
            UpdateGuildMembers(response.Members);
            FromGuildBattleFieldResponse(response.BattleFields);
            // A missing battle result keeps whatever result was stored before.
            if (response.BattleResult != null)
            {
                this.GuildBattleResult = new GuildBattleResult(response.BattleResult);
            }
            promise.Resolve();
        })
        .Fail(() =>
        {
            promise.Reject();
        });

        req.Start();
        return promise;
    }

    public void UpdateGuildMembers(List<API.GuildMemberResponse> members)
    {
        // A null list makes Select throw ArgumentNullException; an empty list sets Members empty
        // and MembersCount to 0.
        Members = members.Select(r => new GuildMember(r)).ToList();
    }
        
    public enum GuildBattlePhase
    {
        None,
        Matching,
        WaitBattle,
        Battle,
        Totaling,
        Finished,
    }

    /// <summary>
    /// Values 1 to 4 match the ints cast in FromGuildResponse and sent back by UpdateSetting.
    /// </summary>
    public enum PlayStyle
    {
        Soft = 1,
        Normal = 2,
        Hard = 3,
        VeryHard = 4,
    }
}
