using System;

public enum ReticleType
{
	/// <summary>
	/// Fix is 0 and the default.
	/// </summary>
	Fix,		//固定位置
	Random,		//ランダム位置
}
