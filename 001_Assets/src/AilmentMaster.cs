/// <summary>
/// 状態異常のマスターデータ.
/// </summary>
public class AilmentMaster
{
	public AilmentMaster(API.AilmentResponse response)
	{
		Id = response.Id;
		Series = (AilmentSeries)response.SeriesId;
		Type = (AilmentType)response.TypeId;
		Grade = response.Grade;
		ParamMap = new BattleParamKeyMap(response.Parameters);
	}

	public int Id { get; private set; }
	public AilmentSeries Series { get; private set; }
	public AilmentType Type { get; private set; }
	public int Grade { get; private set; }
	public BattleParamKeyMap ParamMap { get; private set; }

	/// <summary>
	/// 耐性で防げる種類か(状態異常のみ).
	/// </summary>
	public bool CanResist
	{
		get { return Type == AilmentType.Ailment; }
	}
}
