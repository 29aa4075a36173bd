/*
 * Drives the battle header: guild names and ranks, the two GP counters with a split gauge, the
 * remaining-time label or countdown digits, and the fever gauge. Update does nothing until Prepare
 * has run; after that it refreshes the time and fever display every frame. GP changes go through
 * StartGPAnimation, which tweens from the last shown values (prevAllyGp, prevEnemyGp) to a target,
 * and the label setters redraw the gauge as they go. During an occupation bonus, tmpAllyGp and
 * tmpEnemyGp hold the running target: UpdateView holds the bonus back, AddGPByOccupationBonus adds
 * it in steps and CorrectlyGPView snaps to the fetched totals.
 */
using UnityEngine;
using System.Linq;

public class GuildBattleHeader : GuildBattleUIBase 
{
    #region 定数
    public static readonly float GP_TWEEN_TIME = 1.5f;
    #endregion
	#region シリアライズ変数
	[SerializeField] private UILabel allyGuildNameLabel;
	[SerializeField] private UILabel enemyGuildNameLabel;
	[SerializeField] private UILabel allyGPLabel;
	[SerializeField] private UILabel enemyGPLabel;
	[SerializeField] private UISprite allyRankSprite;
	[SerializeField] private UISprite enemyRankSprite;
	[SerializeField] private UISprite gpGaugeSpriteBlue;
	[SerializeField] private UISprite gpGaugeSpriteRed;
	[SerializeField] private UILabel timeLabel;

	[SerializeField] private GameObject countdownRootObject;
	[SerializeField] private Animator countdownAnimator;
	[SerializeField] private UIGrid countdownGrid;
	[SerializeField] private UISprite countdownDigit1Sprite;
	[SerializeField] private UISprite countdownDigit10Sprite;

	[SerializeField] private UISprite feverGaugeSprite;
	[SerializeField] private UISprite feverAnimGaugeSprite;

	[SerializeField] private UISprite emphasisBGSprite;
	#endregion
	#region 変数
	/// <summary>
	/// The values last written to the labels and the start points of the next tween; Prepare sets
	/// them to -1 so that a first value of 0 still passes the equality guard in the setters.
	/// </summary>
	private int prevAllyGp;
	private int prevEnemyGp;
	/// <summary>
	/// The running GP targets that step-wise occupation-bonus additions build on.
	/// </summary>
	private int tmpAllyGp;
	private int tmpEnemyGp;
	/// <summary>
	/// The last whole second shown, so the countdown animation fires only once per second.
	/// </summary>
	private int prevTime;
	/// <summary>
	/// Local y positions used by SetView for the hidden and shown states.
	/// </summary>
	private readonly float HIDE_POSITION = 800;
	private readonly float VIEW_POSITION = 570;
	private readonly float VIEW_TWEEN_TIME = 0.3f;
	private readonly iTween.EaseType VIEW_TWEEN_EASE_TYPE = iTween.EaseType.easeInBack;
	/// <summary>
	/// Combined height shared by the blue and red gauge bars; each bar is 38 wide.
	/// </summary>
	private readonly float GP_GAUGE_MAX_SIZE_Y = 600;
	private readonly float GP_GAUGE_SIZE_X = 38;
	private readonly iTween.EaseType GP_TWEEN_EASE_TYPE = iTween.EaseType.linear;
	/// <summary>
	/// A digit is inserted to form the sprite name, e.g. 7 becomes "7CountDown".
	/// </summary>
	public readonly string COUNTDONW_SPRITE_NAME = "{0}CountDown";
	public readonly string COUNTDOWN_ANIMATION_TRIGGER_NAME = "Countdown";
	#endregion
	#region プロパティ
	public UILabel AllyGuildNameLabel { get { return allyGuildNameLabel; } }
	public UILabel EnemyGuildNameLabel { get { return enemyGuildNameLabel; } }
	public UILabel AllyGPLabel { get { return allyGPLabel; } }
	public UILabel EnemyGPLabel { get { return enemyGPLabel; } }
	public UISprite AllyRankSprite { get { return allyRankSprite; } }
	public UISprite EnemyRankSprite { get { return enemyRankSprite; } }
	public UISprite GPGaugeSpriteBlue { get { return gpGaugeSpriteBlue; } }
	public UISprite GPGaugeSpriteRed { get { return gpGaugeSpriteRed; } }
	public UILabel TimeLabel { get { return timeLabel; } }

	public GameObject CountdownRootObject { get { return countdownRootObject; } }
	public Animator CountdownAnimator { get { return countdownAnimator; } }
	public UIGrid CountdownGrid { get { return countdownGrid; } }
	public UISprite CountdownDigit1Sprite { get { return countdownDigit1Sprite; } }
	public UISprite CountdownDigit10Sprite { get { return countdownDigit10Sprite; } }

	public UISprite FeverGaugeSprite { get { return feverGaugeSprite; } }
	public UISprite FeverAnimGaugeSprite { get { return feverAnimGaugeSprite; } }

	public UISprite EmphasisBGSprite { get { return emphasisBGSprite; } }

	public bool IsPrepared { get; private set; }
	#endregion

	#region 公開メソッド
	public void Prepare()
	{
		prevAllyGp = -1;
		prevEnemyGp = -1;
		IsPrepared = true;
	}

	public void SetView(bool view, float delay = 0f)
	{
		// Tweens the local y to 570 to show the header or 800 to hide it, over 0.3s with
		// easeInBack after the given delay.
		var moveY = ( view ) ? VIEW_POSITION : HIDE_POSITION;
		iTween.MoveTo( gameObject, iTween.Hash("time", VIEW_TWEEN_TIME, "y", moveY, "easeType", VIEW_TWEEN_EASE_TYPE, "islocal", true, "delay", delay) );
	}

	/// <summary>
	/// Names and ranks come from Information rather than Fetch and are set once, not on every
	/// update.
	/// </summary>
	public void UpdateViewOnce()
	{
		var data = SingletonMonoBehaviour<GuildBattle>.Instance.Information;
		SetAllyGuildNameLabel( data.AllyGuild.Name );
		SetEnemyGuildNameLabel( data.EnemyGuild.Name );
		SetAllyGuildRankSprite( data.AllyGuild.Rank );
		SetEnemyGuildRankSprite( data.EnemyGuild.Rank );
	}

	public void UpdateView()
	{
		var data = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch;
		var allyGp = data.AllyGP.Total;
		var enemyGp = data.EnemyGP.Total;

		tmpAllyGp = allyGp;
		tmpEnemyGp = enemyGp;

		// With a bonus pending, the ally label shows its total minus the bonus at once, without a
		// tween and clamped at 0 (500 total and 48 bonus shows 452); the enemy label shows its
		// full total. The bonus is then added back ball by ball.
		if( data.Effects.OccupationBonuses.IsTriggeredOccupationBonus ) {
			tmpAllyGp = tmpAllyGp - data.Effects.OccupationBonuses.Total;
			if( tmpAllyGp < 0 ) {
				tmpAllyGp = 0;
			}
			SetAllyGPLabel( tmpAllyGp );
			SetEnemyGPLabel( tmpEnemyGp );
		} else {
			StartGPAnimation( tmpAllyGp, tmpEnemyGp );
		}

		// Only the fever progress bar is set here; the per-frame SetFeverTime handles the draining
		// gauge during fever.
		SetFeverGauge();
	}

	/// <summary>
	/// Adds to the running targets and restarts the tween from the values currently shown.
	/// </summary>
	public void AddGPByOccupationBonus( int allyGpAddValue, int enemyGpAddValue )
	{
		tmpAllyGp += allyGpAddValue;
		tmpEnemyGp += enemyGpAddValue;
		StartGPAnimation( tmpAllyGp, tmpEnemyGp );
	}

	/// <summary>
	/// Drops any step-wise drift by resetting the running targets to the fetched totals and
	/// tweening to them.
	/// </summary>
	public void CorrectlyGPView()
	{
		var data = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch;
		var allyGp = data.AllyGP.Total;
		var enemyGp = data.EnemyGP.Total;

		tmpAllyGp = allyGp;
		tmpEnemyGp = enemyGp;

		StartGPAnimation( allyGp, enemyGp );
	}
	#endregion
	#region 非公開メソッド
	private void UpdateTime()
	{
		SetTime();
		SetFeverTime();
	}

	public void Update()
	{
		if( ! IsPrepared ) {
			return;
		}
		UpdateTime();
	}

	private void StartGPAnimation( int allyGp, int enemyGp )
	{
		// Stops every iTween on this object: the previous count tweens and also any SetView slide
		// still in progress.
		iTween.Stop( gameObject );	

		// Each ValueTo passes interpolated values to the named setter over 1.5s, starting from the
		// last shown value, so a restart continues from where the display is.
		iTween.ValueTo( gameObject, iTween.Hash( 
			"from", prevAllyGp, 
			"to", allyGp,  
			"time", GP_TWEEN_TIME,
			"easeType", GP_TWEEN_EASE_TYPE,
			"onupdate", "SetAllyGPLabel"
		) );

		iTween.ValueTo( gameObject, iTween.Hash( 
			"from", prevEnemyGp, 
			"to", enemyGp,  
			"time", GP_TWEEN_TIME,
			"easeType", GP_TWEEN_EASE_TYPE,
			"onupdate", "SetEnemyGPLabel"
		) );
	}

	private void SetAllyGuildNameLabel( string name )
	{
		AllyGuildNameLabel.text = name;
	}

	private void SetEnemyGuildNameLabel( string name )
	{
		EnemyGuildNameLabel.text = name;
	}

	private void SetAllyGuildRankSprite( string sprite )
	{
		AllyRankSprite.spriteName = sprite;
	}

	private void SetEnemyGuildRankSprite( string sprite )
	{
		EnemyRankSprite.spriteName = sprite;
	}

	private void SetAllyGPLabel( int value )
	{
		// The equality guard skips redundant label and gauge work when the tween repeats a value.
		if( prevAllyGp == value ) { return; }
		prevAllyGp = value;
		AllyGPLabel.text = value.ToString();
		SetGPGauge();
	}

	private void SetEnemyGPLabel( int value )
	{
		if( prevEnemyGp == value ) { return; }
		prevEnemyGp = value;
		EnemyGPLabel.text = value.ToString();
		SetGPGauge();
	}

	private void SetGPGauge()
	{
		// Splits the 600 height in proportion to the shown values: ally 300 and enemy 100 give 450
		// and 150. A total of 0 or less (e.g. both -1 after Prepare, or 0/0 giving NaN) falls back
		// to 300 each, and negative lengths are clamped to 0.
		var totalGp = (float)prevAllyGp + (float)prevEnemyGp;

		float allyGaugeLength = prevAllyGp / totalGp * GP_GAUGE_MAX_SIZE_Y;
		float enemyGaugeLength = prevEnemyGp / totalGp * GP_GAUGE_MAX_SIZE_Y;

		if( totalGp <= 0 ) {
			enemyGaugeLength = GP_GAUGE_MAX_SIZE_Y / 2.0f;
			allyGaugeLength = GP_GAUGE_MAX_SIZE_Y / 2.0f;
		}
		if( allyGaugeLength < 0 ) {
			allyGaugeLength = 0;
		}
		if( enemyGaugeLength < 0 ) {
			enemyGaugeLength = 0;
		}

		// SetRect also repositions the widget, so the saved local position is restored and the bar
		// only changes size.
		var allyGaugeSpritePosition = GPGaugeSpriteBlue.transform.localPosition;
		GPGaugeSpriteBlue.SetRect(0, 0, GP_GAUGE_SIZE_X, allyGaugeLength);
		GPGaugeSpriteBlue.transform.localPosition = allyGaugeSpritePosition;

		var enemyGaugeSpritePosition = GPGaugeSpriteRed.transform.localPosition;
		GPGaugeSpriteRed.SetRect(0, 0, GP_GAUGE_SIZE_X, enemyGaugeLength);
		GPGaugeSpriteRed.transform.localPosition = enemyGaugeSpritePosition;
	}

	private void SetTime()
	{
		// During countdown time the label is hidden and digit sprites animate instead.
		if( SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.IsCountdownTime )  {
			SetTimeCountdownAnimation();
		} else {
			SetTimeLabel();
		}
	}

	private void SetTimeCountdownAnimation()
	{
		TimeLabel.gameObject.SetActive( false );
		CountdownRootObject.gameObject.SetActive( true );
		EmphasisBGSprite.gameObject.SetActive( true );

		// The rest time is truncated to whole seconds, and the animation restarts only when that
		// second changes.
		var time = (int)SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.LocalRestTime;
		if( prevTime == time ) {
			return;
		}
		prevTime = time;

		StartTimeCountdownAnimation(time);
	}

	private void StartTimeCountdownAnimation(int time)
	{
		// Times at or above OCCUPATION_BONUS_TIME are shifted down by it before display. The
		// digits are then split: 37 gives tens 3 and ones 7, and 5 hides the tens sprite so only
		// one digit shows; the grid is repositioned after the change.
		if( time >= GuildBattleFetchData.OCCUPATION_BONUS_TIME ) {
			time -= GuildBattleFetchData.OCCUPATION_BONUS_TIME;
		}
		var time10 = time / 10;
		CountdownDigit10Sprite.spriteName = string.Format( COUNTDONW_SPRITE_NAME, time10 );
		CountdownDigit10Sprite.gameObject.SetActive( time10 > 0 );
		var time1 = time % 10;
		CountdownDigit1Sprite.spriteName = string.Format( COUNTDONW_SPRITE_NAME, time1 );
		CountdownGrid.Reposition();
		CountdownAnimator.SetTrigger( COUNTDOWN_ANIMATION_TRIGGER_NAME );
	}

	private void SetTimeLabel()
	{
		TimeLabel.gameObject.SetActive( true );
		CountdownRootObject.gameObject.SetActive( false );

		var fetchData = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch;
		TimeLabel.text = fetchData.GetTimeText();
		TimeLabel.color = fetchData.GetTimeFontColor();
		EmphasisBGSprite.gameObject.SetActive( fetchData.IsEmphasisTimeBG );

		// Keeps prevTime in step while the plain label is shown.
		prevTime = (int)fetchData.LocalRestTime;
	}

	private void SetFeverGauge()
	{
		var fever = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.Fever;
		FeverAnimGaugeSprite.gameObject.SetActive( fever.IsFever );
		if( fever.IsFever ) { return; }
		// Progress is treated as a percentage: 45 becomes a fillAmount of 0.45.
		var gauge = fever.Progress * 0.01f;
		FeverGaugeSprite.fillAmount = gauge;
	}

	private void SetFeverTime()
	{
		var fever = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.Fever;
		FeverAnimGaugeSprite.gameObject.SetActive( fever.IsFever );
		if( ! fever.IsFever ) { return; }

		// During fever the gauge drains: a time progress of 0.25 leaves 0.75 filled on both
		// sprites.
		var gauge = 1.0f - fever.GetFeverTimeProgress();

		FeverGaugeSprite.fillAmount = gauge;
		FeverAnimGaugeSprite.fillAmount = gauge;
	}
	#endregion
}
