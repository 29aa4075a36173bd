/// <summary>
/// Paired hooks for when a tab becomes active and when it becomes inactive.
/// </summary>
public interface ITabView
{
	void OnActivateTab();
	void OnDeactivateTab();
}
