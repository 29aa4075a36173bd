public enum ArtFilterByAttribute
{
	/// <summary>
	/// Implicit numbers start at 0, so Fire is 0 here but 1 in RegaliaFilterByEquipAttribute.
	/// </summary>
	Fire,		// 火属性.
	Water,		// 水属性.
	Wood,		// 木属性.
	Light,		// 光属性.
	Dark		// 闇属性.
}
