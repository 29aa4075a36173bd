using UnityEngine;

/// <summary>
/// ON/OFFを切り替えるボタン
/// タップで切り替わり、OnChangedを呼ぶ。子のOn/Offが状態に合わせて出る
/// </summary>
public class SwitchButton : MonoBehaviour {
	public EventDelegate OnChanged;

	private bool value;
	private bool isEnabled = true;

	public bool Value {
		get { return value; }
	}

	public void Prepare(bool isEnabled, bool value) {
		SetEnabled(isEnabled, true);
		SetValue(value, true);
	}

	/// <summary>
	/// 値を変える(OnChangedは呼ばない)
	/// </summary>
	public void SetValue(bool value, bool immediate = false) {
		this.value = value;
		UpdateView();
	}

	public void SetEnabled(bool isEnabled, bool immediate = false) {
		this.isEnabled = isEnabled;
		var button = GetComponent<UIButton>();
		if (button != null) {
			button.isEnabled = isEnabled;
		}
	}

	private void OnClick() {
		if (!isEnabled) {
			return;
		}
		value = !value;
		UpdateView();
		if (OnChanged != null) {
			OnChanged.Execute();
		}
	}

	private void UpdateView() {
		var on = transform.Find("On");
		if (on != null) {
			on.gameObject.SetActive(value);
		}
		var off = transform.Find("Off");
		if (off != null) {
			off.gameObject.SetActive(!value);
		}
	}
}
