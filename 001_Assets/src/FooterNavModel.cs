using UnityEngine;

/// <summary>
/// バトル画面下部に並ぶユニットのアイコン(ナビ)の基底
/// 登録したユニットのアイコンを出し、行動できる時だけ有効に見せる
/// </summary>
public class FooterNavModel : MonoBehaviour {

    protected static readonly Color IDLE_COLOR = new Color(0.6f, 0.6f, 0.6f, 1f);
    protected static readonly Color TURN_COLOR = Color.white;
    protected static readonly Color DEATH_COLOR = new Color(0.3f, 0.3f, 0.3f, 1f);

    protected UnitActor unit;

    private UI2DSprite iconSprite;

    protected UI2DSprite IconSprite
    {
        get { return iconSprite ?? (iconSprite = transform.FindComponent<UI2DSprite>("Icon")); }
    }

    public bool IsActive { get; private set; }

    public virtual void Prepare()
    {
    }

    /// <summary>
    /// 表示するユニットを登録する
    /// </summary>
    public virtual void Register(UnitActor unit)
    {
        this.unit = unit;
        IconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(unit.Unit.IconPath);
    }

    /// <summary>
    /// 行動できる状態の見た目にする
    /// </summary>
    public void Activate()
    {
        IsActive = true;
        SetActiveMark(true);
    }

    /// <summary>
    /// 行動できない状態の見た目にする
    /// </summary>
    public void Deactivate()
    {
        IsActive = false;
        SetActiveMark(false);
    }

    private void SetActiveMark(bool active)
    {
        var mark = transform.Find("Active");
        if (mark != null) {
            mark.gameObject.SetActive(active);
        }
    }
}
