// Stand-in for NGUI: AnimatedAlpha and AnimatedColor (values an animation drives, copied to the widget or panel each frame).
using UnityEngine;

public class AnimatedAlpha : MonoBehaviour
{
	public float alpha = 1f;

	void LateUpdate()
	{
		UIRect rect = NGUITools.FindExisting<UIRect>(gameObject);
		if (rect != null) {
			rect.alpha = alpha;
		}
	}
}

public class AnimatedColor : MonoBehaviour
{
	public Color color = Color.white;

	void LateUpdate()
	{
		UIWidget w = NGUITools.FindExisting<UIWidget>(gameObject);
		if (w != null) {
			w.color = color;
		}
	}
}
