using UnityEngine;

/// <summary>
/// 章マップ上のエリアボタン。
/// </summary>
public class AreaSelectItem : MonoBehaviour
{
    /// <summary>
    /// 章マップ上のHARU（全エリアで共有）。
    /// </summary>
    public static QuestHaruAnimation HaruAnimation;

    [SerializeField] public UIButton button;
    [SerializeField] public UILabel nameLabel;
    [SerializeField] public GameObject clearStatusObject;
    [SerializeField] public GameObject newStatusObject;
    [SerializeField] public Transform haruAnchor;

    public Area area { get; private set; }

    Promises.Deferred animationDeferred;

    /// <summary>
    /// このエリアに立つHARUの位置（HARUの親から見た座標）。
    /// </summary>
    public Vector3 HaruPosition
    {
        get
        {
            Transform anchor = haruAnchor != null ? haruAnchor : transform;
            if (HaruAnimation == null || HaruAnimation.transform.parent == null) {
                return anchor.localPosition;
            }
            return HaruAnimation.transform.parent.InverseTransformPoint(anchor.position);
        }
    }

    public void Prepare(Area area)
    {
        this.area = area;

        nameLabel.text = string.Format("{0}{1}", area.Master.NamePrefix, area.Master.Name);
        clearStatusObject.SetActive(area.IsClear);
        newStatusObject.SetActive(area.IsUntouch);
    }

    /// <summary>
    /// 新エリア出現演出。縮小状態から拡大して出現する。
    /// </summary>
    public Promises.Promise ExecuteAnimation()
    {
        animationDeferred = new Promises.Deferred();

        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        iTween.ScaleTo(gameObject, iTween.Hash(
            "scale", Vector3.one,
            "time", 0.5f,
            "easetype", iTween.EaseType.easeOutBack,
            "oncomplete", "OnExecuteAnimationComplete",
            "oncompletetarget", gameObject
        ));

        return animationDeferred;
    }

    void OnExecuteAnimationComplete()
    {
        if (animationDeferred != null) {
            var deferred = animationDeferred;
            animationDeferred = null;
            deferred.Resolve();
        }
    }
}
