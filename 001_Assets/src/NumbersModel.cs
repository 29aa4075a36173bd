using UnityEngine;

/// <summary>
/// 数字のカウンター表示(獲得コイン数など).
/// </summary>
public class NumbersModel : MonoBehaviour
{
	[SerializeField]
	UILabel label;

	public int Value { get; private set; }

	public void Set(int value)
	{
		Value = value;
		if (label != null) {
			label.text = value.ToString();
		}
	}
}
