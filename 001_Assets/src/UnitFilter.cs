public class UnitFilter
{
	public const int Spec = 0;			// スペック
	public const int Rare = 1;			// レア度
	public const int Attribute = 2;		// 属性
	public const int Realm = 3;	// 国
	public const int Job = 4;			// 職種
	/// <summary>
	/// Number of rows to allocate; must stay one past the highest index above.
	/// </summary>
	public const int Count = 5;
}
