/*
 * Represents another player or an NPC whose leader and helper units can be borrowed. It is built
 * from server response objects or from a string-keyed dictionary, which ToHash writes and the hash
 * constructor reads back. The static FromHash picks the Friend, Guest or NonPlayerCharacter
 * subclass from the stored Type. Find looks an id up in the UserService friend, guest and NPC
 * lists, in that order. Each instance keeps both the raw UserUnitResponse objects and the units
 * made from them, and the Generate methods rebuild fresh units from those responses at a requested
 * level.
 */
using UnityEngine;
using System.Collections.Generic;
using API;

public class Companion
{
	public static List<NonPlayerCharacter> npcList;
    private int FRIEND_SCOUT_POINT = 20;
    private int GUEST_SCOUT_POINT = 10;
    private int NPC_SCOUT_POINT = 10;
	
	#region Instance Properties

	public string Id { get; protected set; }
	public string Name { get; protected set; }
	public string Message { get; protected set; }
	public int Rank { get; protected set; }
	public System.DateTime LoggedAt { get; protected set; }
    /// <summary>
    /// HelpedAt is filled only by the hash constructor; the other two constructors leave it at
    /// DateTime's default value.
    /// </summary>
    public System.DateTime HelpedAt { get; set; }
    public Unit LeaderUnit { get; protected set; }
    public UserUnitResponse LeaderUnitResponse { get; protected set; }
    public Unit HelperUnit { get; protected set; }
    public UserUnitResponse HelperUnitResponse { get; protected set; }
    public Degree Degree { get; protected set; }
    public DegreeResponse DegreeResponse { get; protected set; }
    public Types Type { get; protected set; }
    
    public bool IsFriend {
		get {
			return this.Type == Types.Friend;
		}
	}
	public bool IsGuest {
		get {
			return this.Type == Types.Guest;
		}
	}
	public bool IsNPC
	{
		get
		{
			return this.Type == Types.Npc;
		}
	}
	/// <summary>
	/// Only Friend gets FRIEND_SCOUT_POINT (20); Guest and Npc both fall through to
	/// GUEST_SCOUT_POINT (10).
	/// </summary>
	public int ScoutPoint {
		get {
            return IsFriend ? FRIEND_SCOUT_POINT : GUEST_SCOUT_POINT;
		}
	}
    	
	protected Companion () {}
	/// <summary>
	/// Neither this constructor nor the response constructor assigns Type, so it stays at the enum
	/// default, Friend (value 0), unless a subclass sets it.
	/// </summary>
	public Companion (string id, string name, string message, int rank, int loggedAt, UserUnitResponse leaderUnitResponse, UserUnitResponse helperUnitResponse, DegreeResponse degreeResponse) {
		this.Id = id;
		this.Name = name;
		this.Message = message;
		this.Rank = rank;
		this.LoggedAt = TimeTools.TimeAt (loggedAt);
        this.LeaderUnit = Hero.Create(leaderUnitResponse);
        this.LeaderUnitResponse = leaderUnitResponse;
        this.HelperUnit = Hero.Create(helperUnitResponse);
        this.HelperUnitResponse = helperUnitResponse;
        this.Degree = new Degree(degreeResponse);
        this.DegreeResponse = degreeResponse;
    }

	public Companion (PlayerInformationResponse response) {
		this.Id = response.Id;
        this.Name = response.Name;
		this.Message = response.Message;
        this.Rank = response.Rank;
		this.LoggedAt = TimeTools.TimeAt(response.LoggedAt);
        this.LeaderUnit = Hero.Create(response.LeaderUnit);
        this.LeaderUnitResponse = response.LeaderUnit;
        this.HelperUnit = Hero.Create(response.HelperUnit);
        this.HelperUnitResponse = response.HelperUnit;
        this.Degree = new Degree(response.Degree);
        this.DegreeResponse = response.Degree;
	}

    public Companion(Dictionary<string, object> hash)
    {
        // When no helper entry was stored, the leader's entry is read in its place, so HelperUnit
        // becomes a copy of the leader.
        string helperKey = !hash.ContainsKey("HelperUnitResponse") ? "LeaderUnitResponse" : "HelperUnitResponse";
        // Id, Name, Message, Rank, LoggedAt, HelpedAt, LeaderUnitResponse and Type must all be
        // present, or the indexer throws KeyNotFoundException. The (int) casts unbox, so those
        // values must be boxed ints; a long or double throws InvalidCastException.
        Id = (string)hash["Id"];
        Name = (string)hash["Name"];
        Message = (string)hash["Message"];
        Rank = (int)hash["Rank"];
        LoggedAt = TimeTools.TimeAt((int)hash["LoggedAt"]);
        HelpedAt = TimeTools.TimeAt((int)hash["HelpedAt"]);
        LeaderUnitResponse = new UserUnitResponse();
        LeaderUnitResponse.FromHash(hash["LeaderUnitResponse"] as Dictionary<string, object>);
        LeaderUnit = Hero.Create(LeaderUnitResponse);
        HelperUnitResponse = new UserUnitResponse();
        HelperUnitResponse.FromHash(hash[helperKey] as Dictionary<string, object>);
        HelperUnit = Hero.Create(HelperUnitResponse);
        Type = (Types)((int)hash["Type"]);
        // Degree is optional: a missing or null DegreeResponse entry leaves both Degree and
        // DegreeResponse null.
        if (hash.ContainsKey("DegreeResponse") && hash["DegreeResponse"] != null)
        {
            this.DegreeResponse = new DegreeResponse();
            this.DegreeResponse.FromHash(hash["DegreeResponse"] as Dictionary<string, object>);
            this.Degree = new Degree(this.DegreeResponse);
        }
    }

    /// <summary>
    /// Writes the same keys the hash constructor reads, so FromHash(ToHash()) gives back an
    /// equivalent companion. LeaderUnitResponse and HelperUnitResponse must be non-null, because
    /// their Hash is read directly.
    /// </summary>
    public virtual Dictionary<string, object> ToHash()
    {
        Dictionary<string, object> hash = new Dictionary<string, object>();
        hash["Id"] = Id;
        hash["Name"] = Name;
        hash["Message"] = Message;
        hash["Rank"] = Rank;
        // Times are cast to int so that the hash constructor's (int) unboxing accepts them on the
        // way back.
        hash["LoggedAt"] = (int)TimeTools.ToUnixTime(LoggedAt);
        hash["HelpedAt"] = (int)TimeTools.ToUnixTime(HelpedAt);
        hash["LeaderUnitResponse"] = LeaderUnitResponse.Hash;
        hash["HelperUnitResponse"] = HelperUnitResponse.Hash;
        hash["Type"] = (int)Type;
        // The key is left out rather than stored as null, which the reader's ContainsKey-and-null
        // check also accepts.
        if (DegreeResponse != null)
        {
            hash["DegreeResponse"] = DegreeResponse.Hash;
        }
        return hash;
    }

    #endregion
	
	#region Class Method
	
	/// <summary>
	/// Returns the first match across the friend, guest and NPC lists, so an id present in both
	/// friends and guests resolves to the Friend. A null or empty id returns null without
	/// searching.
	/// </summary>
	public static Companion Find(string companionId) {
		if (string.IsNullOrEmpty (companionId))
			return null;
		Friend friend = SingletonMonoBehaviour<UserService>.Instance.Friends.Find (companion => companion.Id.Equals (companionId));
		if (friend != null)
			return friend;
		Guest guest = SingletonMonoBehaviour<UserService>.Instance.Guests.Find (companion => companion.Id.Equals (companionId));
		if (guest != null)
			return guest;
        // NpcList may be null and is checked; the Friends and Guests lists are dereferenced
        // without a check.
        var npcList = SingletonMonoBehaviour<UserService>.Instance.NpcList;
        if (npcList != null)
        {
            var npc = npcList.Find(companion => companion.Id.Equals(companionId));
            if (npc != null)
                return npc;
        }
        return null;
	}
	
	public static Companion FromHash(Dictionary<string, object> hash)
	{
	    // A null hash, or one without Type, yields null instead of throwing.
	    if (hash == null || !hash.ContainsKey("Type"))
	        return null;

	    var type = (Types)((int)hash["Type"]);
        switch (type)
        {
            case Types.Friend:
                return new Friend(hash);
            case Types.Guest:
                return new Guest(hash);
            case Types.Npc:
                return new NonPlayerCharacter(hash);
        }
        // A Type value outside the three enum members also yields null.
        return null;
	}

    #endregion

    #region ScoutThumbnail Properties & Interface
    /// <summary>
    /// The white gradients and the empty label are defaults that subclasses can override for their
    /// thumbnail look.
    /// </summary>
    public virtual UnityEngine.Color LabelGradientTop
	{
		get {
			return new Color (1, 1, 1);
		}
	}
	public virtual Color LabelGradientBottom
	{
		get
		{
			return new Color (1, 1, 1);
		}
	}
	public virtual string ThumbnailLabel
	{
		get {
			return string.Empty;
		}
	}

    #endregion

    /// <summary>
    /// Each call builds a new unit from the stored response and leaves LeaderUnit untouched. Master
    /// is replaced before the level is set, so the level update sees the new master data.
    /// </summary>
    public Unit GenerateLeaderUnit (int level)
	{
        var hero = Hero.Create(LeaderUnitResponse);
        hero.Master = UnitMasterData.CreateHero(LeaderUnitResponse.Master);
        hero.SetLevelAndUpdateParameter(level);
        return hero;
    }

	public BattleUnit GenerateLeaderBattleUnit (int level)
	{
		var unit = BattleHeroUnit.Create (LeaderUnitResponse);
        unit.Master = UnitMasterData.CreateHero(LeaderUnitResponse.Master);
        unit.SetLevelAndUpdateParameter(level);
        return unit;
    }

	public Unit GenerateHelperUnit(int level)
    {
        var hero = Hero.Create(HelperUnitResponse);
        hero.Master = UnitMasterData.CreateHero(HelperUnitResponse.Master);
        hero.SetLevelAndUpdateParameter(level);
        return hero;
    }

    public BattleUnit GenerateHelperBattleUnit(int level)
    {
        var unit = BattleHeroUnit.Create(HelperUnitResponse);
        unit.Master = UnitMasterData.CreateHero(HelperUnitResponse.Master);
        unit.SetLevelAndUpdateParameter(level);
        return unit;
    }

    /// <summary>
    /// The attribute condition takes precedence: if it is present, the realm is not checked. Only
    /// the helper unit is tested, and a condition with neither part always passes.
    /// </summary>
    public bool MeetsPlayStageCondition(PlayStageCondition playStageCondition)
    {
        if (playStageCondition.HasAttributeCondition) {
			var attribute = Unit.Attribute.Find (playStageCondition.AttributeId);
			return HelperUnit.Master.Attribute == attribute;
		} else if (playStageCondition.HasRealmCondition) {
			return HelperUnit.Master.RealmId == playStageCondition.RealmId;
		}
		return true;
    }

    /// <summary>
    /// The integer values (Friend 0, Guest 1, Npc 2) are what ToHash stores, so reordering the
    /// members changes how saved hashes are read.
    /// </summary>
    public enum Types
    {
        Friend,
        Guest,
        Npc,
    }
}
