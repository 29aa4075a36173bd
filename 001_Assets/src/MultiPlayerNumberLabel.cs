using UnityEngine;

/// <summary>
/// マルチでユニットの持ち主のプレイヤー番号(1P, 2P ...)を出す.
/// </summary>
public class MultiPlayerNumberLabel : MonoBehaviour
{
	[SerializeField]
	UILabel label;

	public void SetPlayerNumber(int playerNumber)
	{
		if (playerNumber <= 0) {
			Hide();
			return;
		}
		gameObject.SetActive(true);
		if (label != null) {
			label.text = string.Format("{0}P", playerNumber);
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
