// ユニットフィルター項目（フィルター用設定クラス）
public abstract class UnitFilterSettingBase
{
	// Unitが指定のフィルターに掛かるか
	public abstract bool IsFilteredUnit(Unit unit);

	// 初期化処理
	public abstract void Load();
}
