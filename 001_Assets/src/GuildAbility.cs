/// <summary>
/// Holds one guild-battle ability copied from a server response and builds display text from it.
/// The constructor passes the response to FromGuildAbilityResponse, which fills every stored
/// property. NameLevel, LevelToString, EffectTimeToString, AbilityGaugeToString and IconSprite are
/// recomputed on each read, so calling FromGuildAbilityResponse again also refreshes them.
/// </summary>
public class GuildAbility
{
    public GuildAbility(API.UserGuildBattleAbilityResponse res)
    {
        FromGuildAbilityResponse(res);
    }

    public int Id
    {
        get;
        private set;
    }

    public string Name
    {
        get;
        private set;
    }

    public int Level
    {
        get;
        private set;
    }

    public string Description
    {
        get;
        private set;
    }

    public bool Equipment
    {
        get;
        private set;
    }

    public int MaxLevel
    {
        get;
        private set;
    }

    public int TimeCount
    {
        get;
        private set;
    }

    public int AbilityGauge
    {
        get;
        private set;
    }

    public float Val
    {
        get;
        private set;
    }

    public string NameLevel
    {
        get
        {
            return string.Format("{0} Lv.{1}", Name, LevelToString);
        }
    }

    public string LevelToString
    {
        get
        {
            // A level at or above MaxLevel shows as "MAX", so Level 5 with MaxLevel 5 makes
            // NameLevel read "Name Lv.MAX" instead of "Name Lv.5".
            if (IsLevelMax())
            {
                return "MAX";
            }
            else
            {
                return Level.ToString();
            }
        }
    }

    public string EffectTimeToString
    {
        get
        {
            return string.Format("効果時間 : {0}秒", TimeCount);
        }
    }

    public string AbilityGaugeToString
    {
        get
        {
            return string.Format("アビリティポイント : {0}", AbilityGauge);
        }
    }

    public UnityEngine.Sprite IconSprite
    {
        get
        {
            // The icon is looked up again on every read, keyed by this ability's Id under the
            // guild battle ability item type.
            return Item.FindSprite(ItemType.GuildBattleAbilityItem, Id,null);
            
        }
    }

    public bool IsLevelMax()
    {
        return Level >= MaxLevel;
    }

    /// <summary>
    /// Overwrites all nine stored properties from res, with no null check on res.
    /// </summary>
    public void FromGuildAbilityResponse(API.UserGuildBattleAbilityResponse res)
    {
        Id = res.Id;
        Name = res.Name;
        Level = res.Level;
        Description = res.Description;
        Equipment = res.Equipment;
        MaxLevel = res.MaxLevel;
        TimeCount = res.TimeCount;
        AbilityGauge = res.AbilityGauge;
        Val = res.Val;
    }
}
