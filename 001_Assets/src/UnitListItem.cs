using System;
using UnityEngine;

/// <summary>
/// ユニット一覧の項目(アイコン・レベル・覚醒数・バッジ・選択不可の覆い)
/// </summary>
public class UnitListItem : MonoBehaviour
{
    public Unit unit;

    public UIButton button;
    public UI2DSprite iconSprite;
    public UILabel label;
    public UILabel awakeLabel;
    public UISprite attributeSprite;
    public GameObject newBadge;
    public Transform favoriteIconTransform;
    public GameObject badgeObject;
    public GameObject overlayObject;

    /// <summary>
    /// 項目が押された時(選択できる時だけ)
    /// </summary>
    public Action<UnitListItem> onClickDelegate;

    /// <summary>
    /// 選択できるか(できない時は押しても onClickDelegate を呼ばない)
    /// </summary>
    public bool IsSelectable { get; set; } = true;

    private UIButton Button
    {
        get { return button ?? (button = GetComponent<UIButton>()); }
    }

    private GameObject Child(ref GameObject field, string path)
    {
        if (field == null)
        {
            var child = transform.Find(path);
            field = child != null ? child.gameObject : null;
        }
        return field;
    }

    private T Child<T>(ref T field, string path) where T : Component
    {
        if (field == null)
        {
            var child = transform.Find(path);
            field = child != null ? child.GetComponent<T>() : null;
        }
        return field;
    }

    /// <summary>
    /// ユニットの内容で表示を整える
    /// </summary>
    public void Prepare(Unit unit)
    {
        this.unit = unit;

        var icon = Child(ref iconSprite, "icon");
        if (icon != null)
        {
            icon.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(unit.IconPath);
        }
        var levelLabel = Child(ref label, "label");
        if (levelLabel != null)
        {
            levelLabel.text = unit.IsDummy ? string.Empty : unit.LevelText;
        }
        Unit.SetAwakeLabel(unit, Child(ref awakeLabel, "Awake"));

        var attribute = Child(ref attributeSprite, "attribute");
        if (attribute != null && !unit.IsDummy)
        {
            attribute.spriteName = unit.Attr.SpriteName;
        }

        var badge = Child(ref newBadge, "New");
        if (badge != null)
        {
            badge.SetActive(unit.DisplayNewBadge);
        }
        if (favoriteIconTransform == null)
        {
            favoriteIconTransform = transform.Find("Favorite");
        }
        if (favoriteIconTransform != null)
        {
            favoriteIconTransform.gameObject.SetActive(unit.IsFavorite);
        }

        RemoveOverlay();
        DeativateUnitNumberBadge();
        IsSelectable = true;
    }

    private void Awake()
    {
        var ownButton = GetComponent<UIButton>();
        if (ownButton != null)
        {
            button = ownButton;
        }
        EventDelegate.Add(Button.onClick, OnItemClick);
    }

    private void OnItemClick()
    {
        if (onClickDelegate != null && IsSelectable)
        {
            onClickDelegate(this);
        }
    }

    /// <summary>
    /// 並び替えの種類に合わせてラベルの内容を変える
    /// </summary>
    public void SetLabelBySortType(UnitListPageBase.SortByLabel sortByLabel)
    {
        SetLabel(LabelText(sortByLabel));
    }

    public void SetLabelBySortType(ListPageBase.SortBy sortBy)
    {
        switch (sortBy)
        {
            case ListPageBase.SortBy.Rarity:
                SetLabelBySortType(UnitListPageBase.SortByLabel.Rarity);
                break;
            case ListPageBase.SortBy.Realm:
                SetLabelBySortType(UnitListPageBase.SortByLabel.Realm);
                break;
            case ListPageBase.SortBy.Type:
                SetLabelBySortType(UnitListPageBase.SortByLabel.Type);
                break;
            case ListPageBase.SortBy.Hp:
                SetLabelBySortType(UnitListPageBase.SortByLabel.Hp);
                break;
            case ListPageBase.SortBy.Attack:
                SetLabelBySortType(UnitListPageBase.SortByLabel.Attack);
                break;
            case ListPageBase.SortBy.Speed:
                SetLabelBySortType(UnitListPageBase.SortByLabel.Speed);
                break;
            case ListPageBase.SortBy.BaseEffect:
                SetLabelBySortType(UnitListPageBase.SortByLabel.BaseEffect);
                break;
            default:
                SetLabelBySortType(UnitListPageBase.SortByLabel.Default);
                break;
        }
    }

    private string LabelText(UnitListPageBase.SortByLabel sortByLabel)
    {
        if (unit == null || unit.IsDummy)
        {
            return string.Empty;
        }
        switch (sortByLabel)
        {
            case UnitListPageBase.SortByLabel.Rarity:
                return new string('★', Mathf.Max(unit.RarityId, 0));
            case UnitListPageBase.SortByLabel.Realm:
                return unit.RealmName;
            case UnitListPageBase.SortByLabel.Type:
                return unit.JobTypeName;
            case UnitListPageBase.SortByLabel.Hp:
                return string.Format("HP {0}", unit.MyPageHp);
            case UnitListPageBase.SortByLabel.Attack:
                return string.Format("攻撃 {0}", unit.MyPageAttack);
            case UnitListPageBase.SortByLabel.Speed:
                return string.Format("速度 {0}", unit.MyPageSpeed);
            case UnitListPageBase.SortByLabel.BaseEffect:
                var baseEffect = unit.Master.BaseEffect;
                return baseEffect != null ? baseEffect.Description : string.Empty;
            case UnitListPageBase.SortByLabel.Name:
                return unit.Name;
            default:
                return unit.LevelText;
        }
    }

    private void SetLabel(string text)
    {
        var levelLabel = Child(ref label, "label");
        if (levelLabel != null)
        {
            levelLabel.text = text;
        }
    }

    /// <summary>
    /// 選択できない理由などを覆いに出す
    /// </summary>
    public void AddOverlay(string text)
    {
        var overlay = Child(ref overlayObject, "Overlay");
        if (overlay == null)
        {
            return;
        }
        overlay.SetActive(true);
        var overlayLabel = overlay.transform.Find("Label");
        if (overlayLabel != null)
        {
            overlayLabel.GetComponent<UILabel>().text = text;
        }
    }

    public void RemoveOverlay()
    {
        var overlay = Child(ref overlayObject, "Overlay");
        if (overlay != null)
        {
            overlay.SetActive(false);
        }
    }

    /// <summary>
    /// 選んだ順番のバッジを出す
    /// </summary>
    public void SetUnitNumberBadge(int number)
    {
        ShowBadge(number);
    }

    public void DeativateUnitNumberBadge()
    {
        HideBadge();
    }

    /// <summary>
    /// 売却に選んだ順番のバッジを出す
    /// </summary>
    public void ActivateUnitSellBadge(int number)
    {
        ShowBadge(number);
    }

    public void DeativateUnitSellBadge()
    {
        HideBadge();
    }

    /// <summary>
    /// パーティ編集で選んだ順番のバッジを出す
    /// </summary>
    public void AddToEditUnitList(int number)
    {
        ShowBadge(number);
    }

    public void RemoveFromEditUnitList()
    {
        HideBadge();
    }

    /// <summary>
    /// バッジの番号を変える
    /// </summary>
    public void UpdateUnitBadgeLabel(int number)
    {
        var badge = Child(ref badgeObject, "Badge");
        if (badge == null)
        {
            return;
        }
        var badgeLabel = badge.transform.Find("Label");
        if (badgeLabel != null)
        {
            badgeLabel.GetComponent<UILabel>().text = number.ToString();
        }
    }

    private void ShowBadge(int number)
    {
        var badge = Child(ref badgeObject, "Badge");
        if (badge == null)
        {
            return;
        }
        badge.SetActive(true);
        UpdateUnitBadgeLabel(number);
    }

    private void HideBadge()
    {
        var badge = Child(ref badgeObject, "Badge");
        if (badge != null)
        {
            badge.SetActive(false);
        }
    }
}
