/*
 * A list row that lets the user choose how many of one item to use, from 0 up to MaxCount, with
 * plus and minus buttons that also repeat while held. Prepare(Item) binds the item and resets the
 * count; each count change goes through OnUpdateView, which refreshes labels and button states
 * and, unless told otherwise, reports to onChange; ToHash exports the choice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アイテムのIDの個数増減コンポーネント
/// </summary>
public class ItemCountIncrementRow : ScrollViewItem
{
    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UILabel numberLabel;

    [SerializeField]
    private UI2DSprite iconSprite;

    [SerializeField]
    private UILabel countLabel;

    [SerializeField]
    private UIButton plusButton;

    [SerializeField]
    private UIButton minusButton;

    [SerializeField]
    private GameObject checkObject;

    public Action<ItemCountIncrementRow> onChange;

    /// <summary>
    /// Cap used alone when no item is bound; with an item, MaxCount takes the smaller of this and
    /// the stock, so stock 120 gives 99 and stock 5 gives 5.
    /// </summary>
    private int maxCount = 99;

    public Item Item { get; private set; }

    public int Count { get; private set; }

    private bool HasItem { get { return this.Item != null; } }

    public int MaxCount
    {
        get
        {
            return HasItem
                ? Mathf.Min(this.Item.Count, this.maxCount)
                : this.maxCount;
        }
        set { this.maxCount = value; }
    }

    private bool CanAdd { get { return this.Count < this.MaxCount; } }

    public void Prepare(Item item)
    {
        this.Item = item;
        this.Count = 0;

        this.nameLabel.text = item.Name;
        LazyLoadUtility.LazyLoad(this.iconSprite, item.SpritePath);

        this.PrepareButtons();
    }

    /// <summary>
    /// Sets the count without checking it against 0 or MaxCount.
    /// </summary>
    public void Prepare(int count)
    {
        this.Count = count;
        this.PrepareButtons();
    }

    private void PrepareButtons()
    {
        this.plusButton.SetOnClick(OnClickPlus);
        this.plusButton.SetOnHoldPress(OnClickPlus);
        this.minusButton.SetOnClick(OnClickMinus);
        this.minusButton.SetOnHoldPress(OnClickMinus);

        // Setup refreshes the view without firing onChange.
        this.OnUpdateView(false);
    }

    public void OnClickPlus()
    {
        if (this.HasItem && this.Item.Count <= this.Count)
        {
            return;
        }
        if (plusButton.isEnabled && this.CanAdd)
        {
            this.Count += 1;
            this.OnUpdateView();
        }
    }

    public void OnClickMinus()
    {
        if (0 < this.Count)
        {
            this.Count -= 1;
            this.OnUpdateView();
        }
    }

    public void Clear(bool isNotify = false)
    {
        this.Count = 0;
        this.OnUpdateView(isNotify);
    }

    public void ChangePlusButtonEnable(bool enable)
    {
        // Can only enable while another unit still fits; the next OnUpdateView sets the button
        // back to CanAdd.
        plusButton.isEnabled = CanAdd ? enable : false;
    }

    private void OnUpdateView(bool isNotify = true)
    {
        if (HasItem)
        {
            // Remaining stock after this selection, e.g. stock 5 and count 2 shows 3; the clamp
            // covers a Count set out of range by Prepare(int).
            this.numberLabel.text = Mathf.Clamp(this.Item.Count - this.Count, 0, this.Item.Count).ToString();
        }
        this.countLabel.text = this.Count.ToString();
        this.plusButton.isEnabled = this.CanAdd;
        this.minusButton.isEnabled = 0 < this.Count;

        if (this.checkObject != null)
        {
            this.checkObject.SetActive(Count > 0);
        }

        if (isNotify && this.onChange != null)
        {
            this.onChange(this);
        }
    }

    public Dictionary<string, object> ToHash()
    {
        var result = new Dictionary<string, object>();
        if (HasItem)
        {
            // The id entry appears only with a bound item, while count is always present.
            result.Add("id", Item.Id);
        }
        result.Add("count", Count);
        return result;
    }
}
