using UnityEngine;

/// <summary>
/// 選んだ順番を出すバッジ
/// </summary>
public class SelectBadgePart : MonoBehaviour
{
	[SerializeField] UILabel numberLabel;

	public void Show(int number)
	{
		gameObject.SetActive(true);
		numberLabel.text = number.ToString();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
