using UnityEngine;

/// <summary>
/// 今のページの位置を示す点(カルーセルやタブの下に並ぶ)
/// 今のページの点はonObject、それ以外はoffObjectを出す
/// </summary>
public class Indicator : MonoBehaviour {
	[SerializeField]
	private GameObject onObject;

	[SerializeField]
	private GameObject offObject;

	public void Enable() {
		onObject.SetActive(true);
		offObject.SetActive(false);
	}

	public void Disable() {
		onObject.SetActive(false);
		offObject.SetActive(true);
	}
}
