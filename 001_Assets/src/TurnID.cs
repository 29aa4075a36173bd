using UnityEngine;

public class TurnID {

	/// <summary>
	/// ターン情報の初期化時に入れる値.
	/// </summary>
	public static readonly int None = 0;

	/// <summary>
	/// システムターンのID.
	/// </summary>
	public static readonly int System = -1;
}
