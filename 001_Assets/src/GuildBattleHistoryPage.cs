/*
 * Shows a guild's battle record and its per-battle history as two tabs of one page. Prepare resets
 * the disposables, sets up the page chrome and stores the history. When a history is supplied, it
 * then loads the unit icon bundles that PrepareAssetBundleCore queues, fills the record tab and
 * the history list in PrepareInit, and slides the page in. Transforms and buttons are found lazily
 * by child path and cached in the private fields behind the public properties. Teardown slides out
 * before it disposes and disables, and OnDestroy disposes whatever is still held.
 */
using System;
using UniRx;
using UnityEngine;

public class GuildBattleHistoryPage : Page
{
	/// <summary>
	/// Recreated on every Prepare and nulled after Teardown, so it is null before the first Prepare
	/// and after a finished teardown.
	/// </summary>
	private CompositeDisposable eventResources;

	/// <summary>
	/// Set by Prepare; every method that reads it assumes Prepare received a non-null history.
	/// </summary>
	private GuildBattleHistory history;

	private GuildBattleHistoryListPanel historyPanel;

	private Transform recordTransform;

	private Transform historyTransform;

	private UIButton recordButton;

	private UIButton historyButton;

	public GuildBattleHistoryListPanel HistoryPanel
	{
		get
		{
			if (historyPanel == null)
			{
				historyPanel = HistoryTransform.gameObject.GetComponent<GuildBattleHistoryListPanel>();
			}
			return historyPanel;
		}
	}

	/// <summary>
	/// List/1 holds the summary record and List/2 holds the history list; Tab/1 and Tab/2 below are
	/// the buttons that switch between them.
	/// </summary>
	public Transform RecordTransform
	{
		get
		{
			if (recordTransform == null)
			{
				recordTransform = base.transform.Find("GuildBattleHistory/List/1");
			}
			return recordTransform;
		}
	}

	public Transform HistoryTransform
	{
		get
		{
			if (historyTransform == null)
			{
				historyTransform = base.transform.Find("GuildBattleHistory/List/2");
			}
			return historyTransform;
		}
	}

	public UIButton RecordButton
	{
		get
		{
			if (recordButton == null)
			{
				recordButton = base.transform.Find("GuildBattleHistory/Tab/1").GetComponent<UIButton>();
			}
			return recordButton;
		}
	}

	public UIButton HistoryButton
	{
		get
		{
			if (historyButton == null)
			{
				historyButton = base.transform.Find("GuildBattleHistory/Tab/2").GetComponent<UIButton>();
			}
			return historyButton;
		}
	}

	public void Prepare(GuildBattleHistory history)
	{
		// Paired with RestituteEnergy, which only runs after the slide-in completes, so a null
		// history never reaches that call.
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
		// Disposing the previous set first lets Prepare run again on the same instance without
		// leaking the old disposables.
		if (eventResources != null)
		{
			eventResources.Dispose();
		}
		eventResources = new CompositeDisposable();
		UseBGM(PageBgm.GuildBgm);
		HideHeader();
		UseGuildHeader(isHideCurrency: false, SingletonMonoBehaviour<UserService>.Instance.Guild);
		UseGuildSubHeader("ギルドバトル戦績");
		UseBackground("Mypage/GuildCategoryBG_1");
		this.history = history;
		// The part is registered before Prepared and the slide-in, so SlideInAll has something to
		// animate.
		PreparePart();
		Prepared();
		// With a null history the page is marked prepared but is never enabled or slid in, because
		// PrepareInit and PrepareAssetBundleCore both read history.History.
		if (this.history != null)
		{
			PrepareAssetBundle().Done(delegate
			{
				Enable();
				PrepareInit();
				SlideInAll().Done(delegate
				{
					SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
				});
			});
		}
	}

	private void PrepareInit()
	{
		RecordTransform.gameObject.SetActive(value: true);
		HistoryTransform.gameObject.SetActive(value: false);
		PrepareGuildRecord();
		HistoryPanel.Prepare(history.History);
		RecordButton.OnClickAsObservable().Subscribe(delegate
		{
			RecordTransform.gameObject.SetActive(value: true);
			HistoryTransform.gameObject.SetActive(value: false);
		}).AddTo(this);
		HistoryButton.OnClickAsObservable().Subscribe(delegate
		{
			RecordTransform.gameObject.SetActive(value: false);
			HistoryTransform.gameObject.SetActive(value: true);
			// ShowPanel runs on every switch to the history tab, not only on the first one.
			HistoryPanel.ShowPanel();
		}).AddTo(this);
	}

	private void PreparePart()
	{
		GameObject part = base.transform.gameObject;
		// Passes two world-space points: one 1150 units below the page origin, and the origin
		// itself.
		AddPart(part, base.transform.TransformPoint(new Vector3(0f, -1150f, 0f)), base.transform.TransformPoint(new Vector3(0f, 0f, 0f)));
	}

	private void PrepareGuildRecord()
	{
		UILabel component = RecordTransform.Find("Record/Sum/Label").GetComponent<UILabel>();
		UILabel component2 = RecordTransform.Find("Record/Win/Label").GetComponent<UILabel>();
		UILabel component3 = RecordTransform.Find("Record/Draw/Label").GetComponent<UILabel>();
		UILabel component4 = RecordTransform.Find("Record/Lose/Label").GetComponent<UILabel>();
		UILabel component5 = RecordTransform.Find("Record/MaxSuccessiveWinCount/Label").GetComponent<UILabel>();
		UILabel component6 = RecordTransform.Find("GR/Label").GetComponent<UILabel>();
		UI2DSprite component7 = RecordTransform.Find("GR/UnderLineRight").GetComponent<UI2DSprite>();
		// The total is wins + losses + draws. For example, 5 wins, 3 losses and 2 draws give 10.
		// The current streak is appended only at 2 or more, so a streak of 1 shows nothing extra.
		string text = $"{history.WinCount + history.LoseCount + history.DrawCount}戦";
		if (history.CurrentSuccessiveWinCount >= 2)
		{
			text += $"(現在{history.CurrentSuccessiveWinCount}連勝中)";
		}
		component2.text = $"{history.WinCount} 勝";
		component4.text = $"{history.LoseCount} 敗";
		component3.text = $"{history.DrawCount} 分";
		component.text = text;
		component5.text = $"{history.MaxSuccessiveWinCount}連勝";
		component6.text = $"{history.RankName} ({history.MaxGr})";
		// The sprite name joins the guild's realm id and the rank name with an underscore. For
		// example, realm 2 and rank "A" give "2_A".
		string name = $"{SingletonMonoBehaviour<UserService>.Instance.Guild.RealmId}_{history.RankName}";
		component7.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite("Sprites/Common/RealmIcon", name);
	}

	protected override void PrepareAssetBundleCore()
	{
		// Queues both guilds' unit icon bundles for each history entry, so a unit that appears in
		// several entries is queued once per appearance.
		foreach (GuildBattleHistoryData item in history.History)
		{
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(UnitAssetPath.GetIconAssetBundle(item.SelfGuild.UnitId), 0, false);
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(UnitAssetPath.GetIconAssetBundle(item.EnemyGuild.UnitId), 0, false);
		}
	}

	public override void Teardown()
	{
		// eventResources is dereferenced without a null check, so Teardown expects that Prepare
		// has run and that no earlier Teardown has completed.
		SlideOutAll().Done(delegate
		{
			eventResources.Dispose();
			eventResources = null;
			Disable();
		});
	}

	private void OnDestroy()
	{
		if (eventResources != null)
		{
			eventResources.Dispose();
		}
	}
}
