/*
 * Shows a scrolling list of log entries from logList, reusing one instantiated row per slot up to
 * the count given to Prepare. Derived classes fill the protected logList and call UpdateView,
 * which redraws only when the first entry's Id differs from the one drawn last. The scroll view,
 * grid and row prefab are found on first use by child path or Resources path and cached.
 */
using UnityEngine;
using System.Linq;

public class GuildBattleLogBase : MonoBehaviour 
{
	// 表示最大行数
	private int maxTextCount;
	// 前回表示時の更新ID
	private string lastMessageId;
	// テキストキャッシュ
	private GameObject[] textObjects;

	private GameObject textPrefab;
	private UIScrollView scrollView;
	private Transform gridTransform;
	private UIGrid grid;

	private readonly string TEXT_PREFAB_PATH = "GuildBattle/Prefabs/LogPanelItem";

	/// <summary>
	/// Filled by derived classes; entry i is drawn into row slot i.
	/// </summary>
	protected System.Collections.Generic.List<GuildBattleLogData> logList = new System.Collections.Generic.List<GuildBattleLogData>();

	public GameObject TextPrefab { 
		get {
			if( textPrefab == null ) {
				textPrefab = Resources.Load<GameObject>(TEXT_PREFAB_PATH);
			}
			return textPrefab;
		}
	}

	public UIScrollView ScrollView {
		get {
			if( scrollView == null ) {
				 scrollView = transform.FindChild("Scroll View").gameObject.GetComponentInChildren<UIScrollView>();
			}
			return scrollView;
		}
	}

	public Transform GridTransform {
		get {
			if( gridTransform == null ) {
				gridTransform = transform.FindChild("Scroll View/grid");
			}
			return gridTransform;
		}
	}

	public UIGrid Grid {
		get {
			if( grid == null ) {
				 grid = GridTransform.GetComponent<UIGrid>();
			}
			return grid;
		}
	}

	public void ResetScrollPosition()
	{
		ScrollView.ResetPosition();
	}

	/// <summary>
	/// Must run before UpdateView. Clearing lastMessageId makes the next non-empty list draw even
	/// if its first Id has not changed.
	/// </summary>
	public void Prepare( int maxCount, bool canScroll = true )
	{
		maxTextCount = maxCount;
		lastMessageId = string.Empty;
		ScrollView.enabled = canScroll;

		PrepareCache();
	}

	/// <summary>
	/// Gives the row cache maxTextCount empty slots, so rows are instantiated on demand by
	/// UpdateView.
	/// </summary>
	public void PrepareCache()
	{
		textObjects = new GameObject[maxTextCount];
	}

	public virtual void UpdateView()
	{
		// ログデータが存在しない場合は処理を終了する
		if( logList.Count == 0 ) {
			return;
		}

		// 最新メッセージIDが前回のものと同じ場合は、処理を終了する
		var latestMessageId = logList.First().Id;
		if( latestMessageId.Equals( lastMessageId ) ) {
			return;
		}

		// リストに表示
		for( var i=0; i < logList.Count; i++ ) {
			if( textObjects[i] == null ) {
				var obj = Instantiate( TextPrefab );
				// Assigning the parent keeps the world transform, so the local scale is reset to 1
				// afterwards.
				obj.transform.parent = GridTransform;
				obj.name = i.ToString();
				obj.transform.localScale = new Vector3( 1, 1, 1 );
				Grid.AddChild(obj.transform);
				textObjects[i] = obj;
			}
			var logData = logList[i];
			textObjects[i].transform.Find("Text").GetComponent<UILabel>().text = logData.Message;
			textObjects[i].transform.Find("Name").GetComponent<UILabel>().text = logData.UserNameWithColorCode;
			// CreatedAt is converted with TimeTools.TimeAt and shown as a 24-hour HH:mm time.
			textObjects[i].transform.Find("Time").GetComponent<UILabel>().text = TimeTools.TimeAt(logData.CreatedAt).ToString("HH:mm");
		}

		// The Id is recorded only after every row has been drawn.
		lastMessageId = latestMessageId;
	}
}
