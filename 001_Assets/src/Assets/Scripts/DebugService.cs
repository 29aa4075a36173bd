using UnityEngine;

/// <summary>
/// デバッグビルドでだけAppに付く. 付いた時と外れた時をログに残す.
/// </summary>
public class DebugService : MonoBehaviour {
	void Awake() {
		Debug.Log("DebugService: enabled on " + gameObject.name);
	}

	void OnDestroy() {
		Debug.Log("DebugService: disabled");
	}
}
