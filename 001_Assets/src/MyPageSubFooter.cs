using UnityEngine;

/// <summary>
/// マイページのサブフッター
/// </summary>
public class MyPageSubFooter : MonoBehaviour {

	#region Serialize

	/// <summary>
	/// スタンプボタン
	/// </summary>
	[SerializeField]
	private UIButton stampButton;

	#endregion

	#region Public Property

	/// <summary>
	/// スタンプボタン
	/// </summary>
	public UIButton StampButton {
		get {
			if (stampButton == null) {
				stampButton = transform.FindComponent<UIButton>("SubFooter/StampButtonAnchor/StampButton");
			}
			return stampButton;
		}
	}

	#endregion

	#region Unity Event

	/// <summary>
	/// エディタ専用メソッド
	/// </summary>
	private void OnValidate() {
		// Reading the property in the editor fills the serialized field from the child path when
		// it was left unassigned.
		var stampButton = StampButton;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Reset() {
		OnValidate();
	}

	#endregion
}
