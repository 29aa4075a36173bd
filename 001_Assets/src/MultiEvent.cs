/*
 * An EventContext subclass that adds nothing to its base behavior.
 */
using UniRx;

public class MultiEvent : EventContext
{
	public MultiEvent()
	{
	}
}
