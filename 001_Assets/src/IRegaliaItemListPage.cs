/// <summary>
/// Lets a caller clear any page's item list without knowing its concrete type.
/// </summary>
public interface IRegaliaItemListPage
{
	/// <summary>
	/// アイテムリストを片付ける
	/// </summary>
	void CleanupItemList();
}
