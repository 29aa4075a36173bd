using UnityEngine;

/// <summary>
/// 背景カメラの放射状ぼかし. 有効（enabled）の間だけ背景をぼかして描く.
/// </summary>
public class ZoomBlur : MonoBehaviour {
	[SerializeField]
	private float strength = 0.5f;

	[SerializeField]
	private Vector2 center = new Vector2(0.5f, 0.5f);
}
