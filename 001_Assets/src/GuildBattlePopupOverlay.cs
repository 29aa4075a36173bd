/*
 * Slides a header overlay and a footer overlay into or out of view by tweening their local Y over
 * 0.2 seconds with an ease-in-back curve. SetView(true) moves them to 680 and -196; SetView(false)
 * moves them to 850 and -600. Instance looks up the component on first use, under the object named
 * "L5".
 */
using UnityEngine;

public class GuildBattlePopupOverlay : MonoBehaviour
{
	#region フィールド
	[SerializeField]
	GameObject headerOverlayObject;

	[SerializeField]
	GameObject footerOverlayObject;
	#endregion

	#region 定数
	public readonly float TWEEN_TIME = 0.2f;

	public readonly float HEADER_HIDE_POSITION = 850f;
	public readonly float HEADER_VIEW_POSITION = 680f;

	public readonly float FOOTER_HIDE_POSITION = -600f;
	public readonly float FOOTER_VIEW_POSITION = -196f;
	#endregion

	#region プロパティ
	public GameObject HeaderOverlayObject
	{
		get { return headerOverlayObject; }
	}
	public GameObject FooterOverlayObject
	{
		get { return footerOverlayObject; }
	}
	#endregion

	#region シングルトン
	private static GuildBattlePopupOverlay instance;
	public static GuildBattlePopupOverlay Instance
	{
		get
		{
			if (instance == null)
			{
				// GameObject.Find sees only active objects, while Transform.Find also reaches an
				// inactive child. L5 must therefore be active, but the overlay itself need not be.
				instance = GameObject.Find("L5").transform.Find("GuildBattlePopupOverlay").gameObject.GetComponent<GuildBattlePopupOverlay>();
			}
			return instance;
		}
	}
	#endregion

	#region 公開メソッド
	public void SetView(bool view)
	{
		if (view)
		{
			MoveTo(HeaderOverlayObject, HEADER_VIEW_POSITION);
			MoveTo(FooterOverlayObject, FOOTER_VIEW_POSITION);
		}
		else
		{
			MoveTo(HeaderOverlayObject, HEADER_HIDE_POSITION);
			MoveTo(FooterOverlayObject, FOOTER_HIDE_POSITION);
		}
	}
	#endregion

	#region 非公開メソッド
	private void MoveTo(GameObject go, float destY)
	{
		iTween.MoveTo(go, iTween.Hash(
			"time", TWEEN_TIME,
			"y", destY,
			"easeType", iTween.EaseType.easeInBack,
			"islocal", true
		));
	}
	#endregion
}
