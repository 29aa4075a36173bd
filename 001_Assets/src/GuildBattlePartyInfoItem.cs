/*
 * Shows one party slot. Prepare stores the unit and its empty, leader and support flags, then
 * redraws. Leader and support markers are set for every slot, including empty ones. An empty slot
 * switches to the inactive root and hides the icon, level and awake labels; otherwise the icon,
 * the level with its color, and the awake label come from the unit.
 */
using UnityEngine;

using UniRx;

public class GuildBattlePartyInfoItem : MonoBehaviour
{
	#region フィールド

	[SerializeField]
	UI2DSprite unitSprite;

	[SerializeField]
	GameObject inactiveRoot;

	[SerializeField]
	GameObject activeRoot;

	[SerializeField]
	UILabel levelLabel;

	[SerializeField]
	UILabel awakeLabel;

	[SerializeField]
	UILabel leaderUnitLabel;

	[SerializeField]
	UILabel supportUnitLabel;
	
	#endregion

	#region プロパティ

	public UI2DSprite UnitSprite
	{
		get { return unitSprite; }
	}

	public GameObject InactiveRoot
	{
		get { return inactiveRoot; }
	}

	public GameObject ActiveRoot
	{
		get { return activeRoot; }
	}

	public UILabel LevelLabel
	{
		get { return levelLabel; }
	}

	public UILabel AwakeLabel
	{
		get { return awakeLabel; }
	}

	public UILabel LeaderUnitLabel
	{
		get { return leaderUnitLabel; }
	}

	public UILabel SupportUnitLabel
	{
		get { return supportUnitLabel; }
	}
	
	/// <summary>
	/// May be null or a dummy when IsEmpty is true, and is only read when IsEmpty is false.
	/// </summary>
	public Unit Unit { get; private set; }
	public bool IsEmpty { get; private set; }
	public bool IsLeader { get; private set; }
	public bool IsSupport { get; private set; }
	
	#endregion

	#region 公開メソッド

	public void Prepare(Unit unit, bool isEmpty, bool isLeader, bool isSupport)
	{
		Unit = unit;
		IsEmpty = isEmpty;
		IsLeader = isLeader;
		IsSupport = isSupport;

		UpdateViewOnce();
	}

	#endregion


	
	private void UpdateViewOnce()
	{
		// Markers are set before the empty check, so they still show for an empty slot.
		SetLeaderUnitLabel(IsLeader);
		SetSupportUnitLabel(IsSupport);

		if (IsEmpty)
		{
			SetEmpty();
			return;
		}

		SetUnitSprite(Unit.IconPath);
		SetLevelLabel(Unit.Level, Unit.LevelLabelColor);
		SetAwakeLabel(Unit);
	}

	private void SetEmpty()
	{
		InactiveRoot.gameObject.SetActive(true);
		ActiveRoot.gameObject.SetActive(false);
		
		UnitSprite.gameObject.SetActive(false);
		LevelLabel.gameObject.SetActive(false);
		AwakeLabel.gameObject.SetActive(false);
	}

	/// <summary>
	/// ユニットの画像を設定する
	/// </summary>
	public void SetUnitSprite(string sprite)
	{
		UnitSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(sprite);
	}

	/// <summary>
	/// Lv表示
	/// </summary>
	public void SetLevelLabel(int level, Color color)
	{
		LevelLabel.text = "Lv" + level;
		LevelLabel.color = color;
	}

	/// <summary>
	/// 覚醒表示
	/// </summary>
	public void SetAwakeLabel(Unit unit)
	{
		// global:: reaches the static Unit.SetAwakeLabel, because this class's Unit property hides
		// the type name here.
		global::Unit.SetAwakeLabel(unit, AwakeLabel);
	}

	/// <summary>
	/// リーダー
	/// </summary>
	private void SetLeaderUnitLabel(bool view)
	{
		LeaderUnitLabel.gameObject.SetActive(view);
	}

	/// <summary>
	/// サポーター
	/// </summary>
	/// <param name="view"></param>
	private void SetSupportUnitLabel(bool view)
	{
		SupportUnitLabel.gameObject.SetActive(view);
	}

}
