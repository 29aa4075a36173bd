/*
 * Shows one area's status: its name, ally and enemy GP as counting numbers with a split gauge,
 * both defense levels, a skill icon and, optionally, the enemy's defending unit model. Prepare
 * sets the area and resets the last shown GP values to -1. UpdateView reads both sides' area data
 * from the GuildBattle singleton and tweens GP from the last shown values to the new ones. Each
 * tween step calls a label setter, which stores the value and recomputes both gauge heights from
 * the shared prevAllyGp and prevEnemyGp.
 */
using UnityEngine;

using UniRx;

public class GuildBattlePageAreaItem : GuildBattleUIBase
{
	#region フィールド

	[SerializeField]
	UIButton button;

	[SerializeField]
	UILabel areaNameLabel;

	/// <summary>
	/// GPゲージ
	/// 自勢力
	/// </summary>
	[SerializeField]
	UISprite gpGaugeSpriteBlue;

	/// <summary>
	/// GPゲージ
	/// 対勢力
	/// </summary>
	[SerializeField]
	UISprite gpGaugeSpriteRed;

	[SerializeField]
	UILabel allyGPLabel;

	[SerializeField]
	UILabel enemyGPLabel;

	[SerializeField]
	UILabel allyDefenseLevelLabel;

	[SerializeField]
	UILabel enemyDefenseLevelLabel;

	[SerializeField]
	UI2DSprite skillIconSprite;

	/// <summary>
	/// Last GP values written to the labels. They are the start of the next tween and the input to
	/// the gauge; -1 means nothing has been shown yet.
	/// </summary>
	int prevAllyGp = -1;
	int prevEnemyGp = -1;


	#endregion


	#region プロパティ

	public UIButton Button
	{
		get { return button; }
	}

	public UILabel AreaNameLabel
	{
		get { return areaNameLabel; }
	}

	public UISprite GPGaugeSpriteBlue
	{
		get { return gpGaugeSpriteBlue; }
	}

	public UISprite GPGaugeSpriteRed
	{
		get { return gpGaugeSpriteRed; }
	}

	public UILabel AllyGPLabel
	{
		get { return allyGPLabel; }
	}

	public UILabel EnemyGPLabel
	{
		get { return enemyGPLabel; }
	}

	public UILabel AllyDefenseLevelLabel
	{
		get { return allyDefenseLevelLabel; }
	}

	public UILabel EnemyDefenseLevelLabel
	{
		get { return enemyDefenseLevelLabel; }
	}

	public UI2DSprite SkillIconSprite
	{
		get { return skillIconSprite; }
	}

	/// <summary>
	/// 表示しているエリアタイプを取得する
	/// </summary>
	public GuildBattle.AreaType AreaType { get; private set; }

	/// <summary>
	/// Created by SetArt and left null when the unit is a dummy, so the overlay setters depend on
	/// an earlier SetArt with a real unit.
	/// </summary>
	public CharacterModel DefenceArtModel { get; private set; }

	#endregion


	#region 定数

	/// <summary>
	/// Overlay colors for the defending model: half-transparent black to dim it, or fully
	/// transparent to remove the dimming.
	/// </summary>
	readonly Color OVERLAY_VIEW_COLOR = new Color(0f, 0f, 0f, 0.5f);
	readonly Color OVERLAY_HIDE_COLOR = new Color(0f, 0f, 0f, 0f);

	/// <summary>
	/// 防衛側Artの表示サイズ
	/// </summary>
	readonly Vector3 ART_SCALE = new Vector3(1f, 1f, 0f);

	/// <summary>
	/// GPゲージの表示最大サイズY
	/// </summary>
	readonly float GP_GAUGE_MAX_SIZE_Y = 178f;

	/// <summary>
	/// Gauge width, shared by both bars; only the heights change.
	/// </summary>
	readonly float GP_GAUGE_SIZE_X = 20f;

	/// <summary>
	/// GP数値エフェクトの表示時間
	/// </summary>
	readonly float GP_TWEEN_TIME = 2f;

	/// <summary>
	/// GP数値エフェクトのイージング
	/// </summary>
	readonly iTween.EaseType GP_TWEEN_EASE_TYPE = iTween.EaseType.linear;

	/// <summary>
	/// Resources path of the unit prefab, and the scene path of the object that SetArt parents new
	/// models under.
	/// </summary>
	readonly string UNIT_PREFAB_PATH = "Battle/Prefabs/Unit/Unit";
	readonly string UNITS_PARENT_PATH = "Game/Units";
	
	#endregion


	#region 公開メソッド

	/// <summary>
	/// 情報を準備する
	/// </summary>
	/// <param name="area"></param>
	public void Prepare(GuildBattle.AreaType area)
	{
		// Resetting to -1 makes the next tween start from -1, and it forces the first label update
		// because any real value differs from -1.
		prevAllyGp = -1;
		prevEnemyGp = -1;
		AreaType = area;
		SetAreaNameLabel("拠点" + SingletonMonoBehaviour<GuildBattle>.Instance.GetAreaName(area));
	}

	/// <summary>
	/// 1回の表示だけでいい情報を更新する
	/// </summary>
	/// <param name="unit"></param>
	/// <param name="pos"></param>
	public void UpdateViewOnce(Unit unit, Vector3 pos)
	{
		SetArt(unit, pos);
	}

	/// <summary>
	/// 情報を更新する
	/// </summary>
	public void UpdateView()
	{
		//GuildBattle.Instanceから情報を取得して
		GuildBattleAreaData allyArea = SingletonMonoBehaviour<GuildBattle>.Instance.GetAllyArea(AreaType);
		int allyGp = allyArea.GetGP();

		GuildBattleAreaData enemyArea = SingletonMonoBehaviour<GuildBattle>.Instance.GetEnemyArea(AreaType);
		int enemyGp = enemyArea.GetGP();

		//自分のGPの数字をtweenで動かす
		StartGPAnimation(allyGp, enemyGp);

		// Defense levels are set directly as text; only the GP values are animated.
		SetAllyDefenseLevelLabel(allyArea.GetBaseLevel());
		SetEnemyDefenseLevelLabel(enemyArea.GetBaseLevel());
		SetSkillIconSprite(allyArea.ArtEffect.GetIcon());
	}

	#endregion


	#region 非公開メソッド

	/// <summary>
	/// 自分と敵のGPをtweenで動かす
	/// </summary>
	private void StartGPAnimation(int allyGp, int enemyGp)
	{
		// Stops every iTween on this object, so a new update cancels an unfinished count and
		// restarts from the values that were last shown.
		iTween.Stop(this.gameObject);

		//自勢力
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", prevAllyGp,
			"to", allyGp,
			"time", GP_TWEEN_TIME,
			"easeType", GP_TWEEN_EASE_TYPE,
			"onupdate", "SetAllyGPLabel"
		));

		//対勢力
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", prevEnemyGp,
			"to", enemyGp,
			"time", GP_TWEEN_TIME,
			"easeType", GP_TWEEN_EASE_TYPE,
			"onupdate", "SetEnemyGPLabel"
		));
	}

	/// <summary>
	/// Artをセットする
	/// </summary>
	/// <param name="unit"></param>
	/// <param name="pos"></param>
	private void SetArt(Unit unit, Vector3 pos)
	{
		// Dummy units get no model, and DefenceArtModel is left unchanged.
		if (unit.IsDummy)
		{
			return;
		}

		var charactersObj = GameObject.Find(UNITS_PARENT_PATH);
		var characterPrefab = Resources.Load<GameObject>(UNIT_PREFAB_PATH);

		// A new empty parent under the units root carries the scale and the area's art position;
		// the prefab instance is added as its child.
		var parentObj = new GameObject();
		parentObj.transform.SetParent(charactersObj.transform);
		parentObj.name = "Unit";
		parentObj.transform.localScale = ART_SCALE;
		parentObj.transform.localPosition = pos;

		var charObj = NGUITools.AddChild(parentObj, characterPrefab);
		charObj.name = SingletonMonoBehaviour<GuildBattle>.Instance.GetAreaName(AreaType);

		DefenceArtModel = charObj.GetComponent<CharacterModel>();
		DefenceArtModel.Prepare(unit, charactersObj);
		// The overlay is cleared and Flip is called while the object is still inactive, before
		// SetActive shows it.
		DefenceArtModel.Animation.ClearOverlayColor();
		DefenceArtModel.Animation.Flip();

		charObj.gameObject.SetActive(true);
	}

	/// <summary>
	/// Artにオーバーレイをかける or オフする
	/// </summary>
	/// <param name="view"></param>
	private void SetArtOverlay(bool view)
	{
		SetArtOverlayColor(view ? OVERLAY_VIEW_COLOR : OVERLAY_HIDE_COLOR);
	}

	/// <summary>
	/// Artのオーバーレイカラーを設定する
	/// </summary>
	/// <param name="color"></param>
	private void SetArtOverlayColor(Color color)
	{
		DefenceArtModel.Animation.SetOverlayColor(color);
	}

	/// <summary>
	/// エリア名
	/// </summary>
	/// <param name="name"></param>
	private void SetAreaNameLabel(string name)
	{
		AreaNameLabel.text = name;
	}

	/// <summary>
	/// GPゲージを設定する
	/// </summary>
	private void SetGPGauge()
	{
		//残りGP(味方)
		//残りGP(敵)
		float gpSum = prevAllyGp + prevEnemyGp;
		// Each bar's height is its share of the combined GP times 178. Example: ally 300 and enemy
		// 100 give a sum of 400 and heights of 133.5 and 44.5.
		float allyGaugeSize = prevAllyGp / gpSum * GP_GAUGE_MAX_SIZE_Y;
		float enemyGaugeSize = prevEnemyGp / gpSum * GP_GAUGE_MAX_SIZE_Y;

		// A zero or negative sum, such as -1 and -1 right after Prepare (sum -2), splits the gauge
		// evenly at 89 each. This also replaces the division results, which are not finite when
		// the sum is 0.
		if (gpSum <= 0)
		{
			enemyGaugeSize = GP_GAUGE_MAX_SIZE_Y / 2;
			allyGaugeSize = GP_GAUGE_MAX_SIZE_Y / 2;
		}

		//マイナス値になるとゲージ計算でエラーが発生
		if (allyGaugeSize < 0)
		{
			allyGaugeSize = 0f;
		}
		// Example mid-tween: ally has counted to 50 while enemy is still at -1, so the sum is 49
		// and the enemy height is about -3.6, which is clamped to 0.
		if (enemyGaugeSize < 0)
		{
			enemyGaugeSize = 0f;
		}

		//SetSizeを使うと上にズレるので座標を保存しておく
		Vector3 allyPos = GPGaugeSpriteBlue.transform.localPosition;
		GPGaugeSpriteBlue.SetRect(0, 0, GP_GAUGE_SIZE_X, allyGaugeSize);
		GPGaugeSpriteBlue.transform.localPosition = allyPos;

		Vector3 enemyPos = GPGaugeSpriteRed.transform.localPosition;
		GPGaugeSpriteRed.SetRect(0, 0, GP_GAUGE_SIZE_X, enemyGaugeSize);
		GPGaugeSpriteRed.transform.localPosition = enemyPos;
	}

	/// <summary>
	/// 自勢力のGPを表示する
	/// </summary>
	/// <param name="value"></param>
	private void SetAllyGPLabel(int value)
	{
		// Repeated values return early, so tween steps that produce the same number do not rewrite
		// the label or recompute the gauge.
		if (prevAllyGp == value)
		{
			return;
		}

		prevAllyGp = value;
		AllyGPLabel.text = value.ToString();

		SetGPGauge();
	}

	/// <summary>
	/// 対勢力のGPを表示する
	/// </summary>
	/// <param name="value"></param>
	private void SetEnemyGPLabel(int value)
	{
		if (prevEnemyGp == value)
		{
			return;
		}

		prevEnemyGp = value;
		EnemyGPLabel.text = value.ToString();

		SetGPGauge();
	}

	private void SetAllyDefenseLevelLabel(int lv)
	{
		AllyDefenseLevelLabel.text = "防衛Lv" + lv;
	}

	private void SetEnemyDefenseLevelLabel(int lv)
	{
		EnemyDefenseLevelLabel.text = "防衛Lv" + lv;
	}

	private void SetSkillIconSprite(string sprite)
	{
		// A null icon name hides the icon instead of loading a sprite.
		if (sprite == null)
		{
			SkillIconSprite.gameObject.SetActive(false);
			return;
		}

		SkillIconSprite.gameObject.SetActive(true);
		SkillIconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(sprite);
	}

	#endregion

}
