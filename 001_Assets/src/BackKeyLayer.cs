using UnityEngine;

//port from adx2
public enum BackKeyLayer
{
	/// <summary>
	/// Default is 0; Loading and Popup take 1 and 2 in declaration order.
	/// </summary>
	Default,
	Loading,
	Popup,
}
