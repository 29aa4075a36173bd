/*
 * Counts, per unit and per ailment series, how often an ailment that can be resisted has hit
 * within a rolling time window, and serializes that state. UpdateRegist finds the unit's entry for
 * the ailment's series in RegistAilmentList, creating and appending one if none exists. It then
 * restarts HitCount at 1 if the previous window has passed, or adds 1 otherwise, and moves EndTime
 * to the current time plus REGIST_DURATION. Serialize and Deserialize must keep the same field
 * order.
 */
using Photon;
using System;


/**
 * 異常抵抗力システムの状態を表すデータクラスです。
 * ユニットが受けた異常系統ごとのヒット回数と有効期限を保持します。
 */
[Serializable]
public class RegistAilment:
	ICustomType
{
	public RegistAilment()
	{
		this.Series = AilmentSeries.None;
		this.BaseRate = 0;
		this.HitCount = 0;
		this.EndTime = 0;
	}

	/// <summary>
	/// 無異常状態。
	/// </summary>
	public static readonly RegistAilment None = new RegistAilment();

	/// <summary>
	/// 有効時間。
	/// </summary>
	public static readonly int REGIST_DURATION = 10000 * 10;

	public AilmentSeries Series       { get; private set; }
	public float         BaseRate     { get; private set; }
    public short         HitCount     { get; private set; }
    public int           EndTime      { get; private set; }

	/**
	 * 異常を受けたユニットの抵抗状態を更新します。
	 * @param time 現在時間
	 * @param unit 異常を受けたユニット
	 * @param ailmentMaster 加えられた異常のマスターデータ
	 * @return 更新された抵抗状態。抵抗できない異常ならnull。
	 */
	public static RegistAilment UpdateRegist(
		int                   time,
		BattleUnit            unit,
		AilmentMaster ailmentMaster)
	{
		// 抵抗機能を持たない異常は情報を作らない。
		if (!ailmentMaster.CanResist)
			return null;
		
		// 対象になる情報の取得。
		// ない場合は作る。
		RegistAilment regist = unit.RegistAilmentList.Find(x => x.Series == (ailmentMaster.Series));
		// A new entry has EndTime 0, so IsOver is true for any time of 0 or more and the first hit
		// sets HitCount to 1.
		if (regist == null)
		{
			regist = new RegistAilment();
			regist.Series = ailmentMaster.Series;
			unit.RegistAilmentList.Add(regist);
		}

		// ヒット情報を更新します。
		if (regist.IsOver(time))
			regist.HitCount = 1;
		else
			regist.HitCount += 1;

		// Each hit extends the window: at time 1000, EndTime becomes 1000 + 100000 = 101000.
		regist.EndTime = time + REGIST_DURATION;
		return regist;
	}

	public static RegistAilment UpdateRegist(
		int        time,
		BattleUnit unit,
		Ailment    ailment)
	{
		return UpdateRegist(time, unit, ailment.Master);
	}

	/**
	 * リセットします。
	 */
	public void Reset()
	{
		this.HitCount = 0;
		this.EndTime = 0;
	}

	/**
	 * 有効時間が過ぎたかどうかを判定します。
	 * @param wt 判定時間
	 * @return 真ならば有効時間を過ぎている。
	 */
	public bool IsOver(int wt)
	{
		if (wt < this.EndTime)
		    return false;

		return true;
	}

	public void Serialize(CustomTypeBuffer buffer)
	{
        // Series is written as a byte widened to a short, and Deserialize narrows it back through
        // a byte.
        buffer.WriteShort((byte)this.Series);
        buffer.WriteFloat(this.BaseRate);
        buffer.WriteShort(this.HitCount);
        buffer.WriteInt(this.EndTime);
	}

	public void Deserialize(CustomTypeBuffer buffer)
	{
        this.Series      = (AilmentSeries)(byte)buffer.ReadShort();
        this.BaseRate    = buffer.ReadFloat();
        this.HitCount    = buffer.ReadShort();
        this.EndTime     = buffer.ReadInt();
	}
}
