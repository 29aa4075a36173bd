using UnityEngine;

/// <summary>
/// ユニットのアイコンを長押しすると、そのユニットの詳細ページを開く
/// </summary>
public class LongTapDetailComponent : MonoBehaviour {
	/// <summary>
	/// 長押しとみなす秒数
	/// </summary>
	public float duration = 0.5f;

	private Unit unit;
	private bool zoomEnabled;
	private bool isPressed;
	private float pressedTime;

	/// <summary>
	/// zoomEnabledなら自分のユニットとして(編集できる)詳細を開く
	/// </summary>
	public void Prepare(Unit unit, bool zoomEnabled = false) {
		this.unit = unit;
		this.zoomEnabled = zoomEnabled;
	}

	private void OnPress(bool pressed) {
		isPressed = pressed && unit != null;
		pressedTime = 0f;
	}

	private void Update() {
		if (!isPressed) {
			return;
		}
		pressedTime += Time.deltaTime;
		if (pressedTime >= duration) {
			isPressed = false;
			ShowDetail();
		}
	}

	private void OnDisable() {
		isPressed = false;
	}

	private void ShowDetail() {
		if (Page.current != null) {
			Page.stack.Push(Page.current);
			Page.current.Teardown();
		}
		UnitDetailPage.Show(unit, !zoomEnabled);
	}
}
