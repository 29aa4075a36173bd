using UnityEngine;

/// <summary>
/// 行動順の並びに出すユニットのアイコン1つ.
/// </summary>
public class TurnOrderNav : MonoBehaviour
{
	static readonly float NAV_INTERVAL = 68f;

	[SerializeField]
	public UI2DSprite navSprite;

	[SerializeField]
	UISprite frameSprite;

	public BattleUnit unit;
	public Turn turn;

	/// <summary>
	/// 行動順の並べ替えに使う待ち時間. ターンがない時は最後.
	/// </summary>
	public int WaitTime
	{
		get { return turn != null ? turn.WaitTime : int.MaxValue; }
	}

	public bool IsVisible
	{
		get { return unit != null && unit.IsLive && turn != null; }
	}

	public void Prepare(BattleUnit unit)
	{
		this.unit = unit;
		turn = null;
		if (navSprite != null) {
			navSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(unit.IconPath);
		}
		if (frameSprite != null) {
			frameSprite.color = unit.Attr.BaseColor;
		}
		Reset();
	}

	/// <summary>
	/// index 番目(右から)の位置に出す.
	/// </summary>
	public void UpdateTurn(int index)
	{
		gameObject.SetActive(true);
		transform.localPosition = new Vector3(-NAV_INTERVAL * index, 0f, 0f);
	}

	public void Reset()
	{
		gameObject.SetActive(false);
	}

	public void Teardown()
	{
		unit = null;
		turn = null;
	}
}
