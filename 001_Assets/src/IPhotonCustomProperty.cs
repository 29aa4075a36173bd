/*
 * Disposable custom property that can set a value internally or send a value notification.
 */
using System;

public interface IPhotonCustomProperty : IDisposable
{
	void SetValueInternal(object value);
	void Notify(object value);
	void Dispose();
}
