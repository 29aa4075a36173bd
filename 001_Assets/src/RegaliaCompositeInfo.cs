/*
 * Tracks the preview of a regalia enhancement: the target regalia, a Regalia built from it kept as
 * BaseRegalia, and the level and experience reached after adding TotalExp. SetCostAndExp stores
 * the material totals and recomputes the preview through Update. Reset and ResetBase return the
 * preview to the regalia's current state.
 */
using UnityEngine;

public class RegaliaCompositeInfo 
{
    public RegaliaCompositeInfo(Regalia regalia)
    {
        this.Regalia = regalia;
        this.BaseRegalia = new Regalia(regalia);
        this.Reset();
    }

    /** 合成対象レガリア */
    public Regalia Regalia { get; private set; }

    public Regalia BaseRegalia { get; private set; }

    /** 合成で加算される総経験値 */
    public int TotalExp { get; set; }

    /** 強化に必要な総コスト */
    public int TotalCost { get; set; }

    /** 次のレベル */
    public int Level { get; private set; }

    /** 累積経験値 */
    public int Exp { get; private set; }

    /** 次のレベルまでに必要な経験値 */
    public int NextExp { get; private set; }

    public void SetCostAndExp(int cost, int exp)
    {
        this.TotalCost = cost;
        this.TotalExp = exp;
        this.Update(this.Regalia);
    }
    
	public void Update(Regalia regalia)
	{
		this.Level = regalia.Level;
        this.Exp = regalia.Exp + this.TotalExp;
		this.NextExp = 0;
        
        // Carries experience over level by level until it falls short of the next threshold or the
        // maximum level is reached. Example: level 3 with 20 exp plus 100 added, and thresholds of
        // 50 and then 60, gives 120, then level 4 with 70, then level 5 with 10, provided level 5
        // needs more than 10.
        for (;;)
		{
			if (this.Level >= regalia.Master.MaxLevel)
			{
				this.Level = regalia.Master.MaxLevel;
				this.Exp = 0;
				this.NextExp = 0;
				break;
			}
			this.NextExp = regalia.NextExpFor(this.Level);
			if (this.Exp < this.NextExp)
			{
				break;
			}
			this.Level += 1;
			this.Exp -= this.NextExp;
		}
	}
	
    public void ResetBase()
    {
        this.BaseRegalia = new Regalia(this.Regalia);
        this.Reset();
    }

    public void Reset()
    {
        this.TotalExp = 0;
        this.TotalCost = 0;
		this.Level = this.Regalia.Level;
        this.Exp = this.Regalia.Exp;
		this.NextExp = this.Regalia.NextExp;
    }
	
	/** 残り経験値を取得する */
	public int RestExp
	{
		get
		{
			return this.NextExp - this.Exp;
		}
	}

	public float ExpRatio
	{
		get
		{
			// Max level is checked first because Update leaves NextExp at 0 there.
			if (this.IsMaxLevel) { return 1f; }
			return Mathf.Clamp01((float)this.Exp / (float)this.NextExp);
		}
	}

    public bool IsLevelUp
    {
        get
        {
			return this.Level > this.Regalia.Level;
        }
    }

    public bool IsMaxLevel
    {
        get
        {
			return this.Level >= this.Regalia.Master.MaxLevel;
        }
    }
}
