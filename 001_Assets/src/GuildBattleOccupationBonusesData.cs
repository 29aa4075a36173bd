/// <summary>
/// 拠点占拠ボーナスデータクラス
/// </summary>
public class GuildBattleOccupationBonusesData {

	/// <summary>
	/// 拠点Aでのボーナス合計ゲージ量
	/// </summary>
	public int Base1 { get; private set; }
	/// <summary>
	/// 拠点Bでのボーナス合計ゲージ量
	/// </summary>
	public int Base2 { get; private set; }
	/// <summary>
	/// 拠点Cでのボーナス合計ゲージ量
	/// </summary>
	public int Base3 { get; private set; }
	/// <summary>
	/// 拠点Aでの占領ギルド種別
	/// </summary>
	public int BaseType1 { get; private set; }
	/// <summary>
	/// 拠点Bでの占領ギルド種別
	/// </summary>
	public int BaseType2 { get; private set; }
	/// <summary>
	/// 拠点Cでの占領ギルド種別
	/// </summary>
	public int BaseType3 { get; private set; }
	/// <summary>
	/// 拠点占領ボーナスが加算されたかどうか
	/// </summary>
	public bool IsTriggeredOccupationBonus { get; private set; }
	/// <summary>
	/// ボーナス合計ゲージ量
	/// </summary>
	public int Total {
		// Sum of the three base gauges, e.g. Base1=10, Base2=0, Base3=5 gives 15; ClearData brings
		// it back to 0.
		get { return Base1 + Base2 + Base3; }
	}

	/// <summary>
	/// 全ての拠点が味方に占拠されているか
	/// </summary>
	public bool IsAllAllyOccupation {
		get {
			// True only when all three areas map to Ally; a raw type value that is not Ally in any
			// one area makes this false.
			return (this.GetBonusType(GuildBattle.AreaType.A) == GuildBattle.OccupationBonusType.Ally &&
				this.GetBonusType(GuildBattle.AreaType.B) == GuildBattle.OccupationBonusType.Ally &&
				this.GetBonusType(GuildBattle.AreaType.C) == GuildBattle.OccupationBonusType.Ally
				);
		}
	}

	/// <summary>
	/// 全ての拠点が敵に占拠されているか
	/// </summary>
	public bool IsAllEnemyOccupation {
		get {
			// Mirror of IsAllAllyOccupation for Enemy; both can be false at once, e.g. when any
			// area is Neutral.
			return (this.GetBonusType(GuildBattle.AreaType.A) == GuildBattle.OccupationBonusType.Enemy &&
				this.GetBonusType(GuildBattle.AreaType.B) == GuildBattle.OccupationBonusType.Enemy &&
				this.GetBonusType(GuildBattle.AreaType.C) == GuildBattle.OccupationBonusType.Enemy
				);
		}
	}

	/// <summary>
	/// API レスポンスで上書き
	/// </summary>
	/// <param name="response">API レスポンス</param>
	public void UpdateFromResponse(API.FetchBattleOccupationBonusResponse response)
	{
		// A null response leaves every field unchanged, including IsTriggeredOccupationBonus, so
		// the previous bonus state persists.
		if (response == null) {
			return;
		}
		this.Base1 = response.Base1;
		this.Base2 = response.Base2;
		this.Base3 = response.Base3;
		this.BaseType1 = response.BaseType1;
		this.BaseType2 = response.BaseType2;
		this.BaseType3 = response.BaseType3;
		// Set on every non-null response whatever its values, so a response of all zeros still
		// counts as triggered.
		this.IsTriggeredOccupationBonus = true;
	}

	/// <summary>
	/// クリア
	/// </summary>
	public void ClearData()
	{
		// Only the gauges and the trigger flag reset; the BaseType occupation values are kept, so
		// GetBonusType and the IsAll checks still report the last occupation.
		this.Base1 = 0;
		this.Base2 = 0;
		this.Base3 = 0;
		this.IsTriggeredOccupationBonus = false;
	}

	/// <summary>
	/// 拠点占拠ボーナス種別の取得
	/// </summary>
	/// <returns>拠点占拠ボーナス種別</returns>
	public GuildBattle.OccupationBonusType GetBonusType(GuildBattle.AreaType area){
		switch(area){
		case GuildBattle.AreaType.A:
			return (GuildBattle.OccupationBonusType)BaseType1;
		case GuildBattle.AreaType.B:
			return (GuildBattle.OccupationBonusType)BaseType2;
		case GuildBattle.AreaType.C:
			return (GuildBattle.OccupationBonusType)BaseType3;
		default:
			break;
		}
		// Reached only for an area other than A, B or C, which is treated as Neutral.
		return GuildBattle.OccupationBonusType.Neutral;
	}

	/// <summary>
	/// 拠点占拠ボーナスパラメーターの取得
	/// </summary>
	/// <returns>拠点占拠ボーナスパラメーター</returns>
	public int GetGP(GuildBattle.AreaType area){
		switch (area) {
		case GuildBattle.AreaType.A:
			return Base1;
		case GuildBattle.AreaType.B:
			return Base2;
		case GuildBattle.AreaType.C:
			return Base3;
		default:
			break;
		}
		// -1 marks an unknown area, keeping it apart from a real gauge of 0.
		return -1;
	}

	/// <summary>
	/// Copies all seven values including the trigger flag; other must be non-null.
	/// </summary>
	public void Copy(GuildBattleOccupationBonusesData other)
	{
		this.Base1 = other.Base1;
		this.Base2 = other.Base2;
		this.Base3 = other.Base3;
		this.BaseType1 = other.BaseType1;
		this.BaseType2 = other.BaseType2;
		this.BaseType3 = other.BaseType3;
		this.IsTriggeredOccupationBonus = other.IsTriggeredOccupationBonus;
	}
}
