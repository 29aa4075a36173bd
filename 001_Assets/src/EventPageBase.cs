/// <summary>
/// Common abstract base for event pages, adding nothing to ObservablePage.
/// </summary>
public abstract class EventPageBase : ObservablePage
{
}
