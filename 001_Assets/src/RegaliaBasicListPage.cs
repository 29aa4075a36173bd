/*
 * Generic regalia list page whose contents and click behaviour come from a ListBuilder handed over
 * by ChangePageAdditive. On prepare it loads the sort and filter settings and selects regalias
 * that are both visible and filtered. Resource fetching preloads icons for every visible regalia.
 * Once asset bundles are ready it fills the item pool, sorts it and pushes the rows into the
 * scroll list. The sort popup rebuilds the same selection and reruns pooling and sorting. Teardown
 * releases the list, the pool and the optional remove item, and re-enables the buttons that
 * prepare disabled.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;


/** レガリア一覧共通ページ */
public class RegaliaBasicListPage : ObservablePage
{
	[SerializeField]
	RegaliaBasicList listPart;
	[SerializeField]
	RegaliaListItemPool itemPool;

	RegaliaSortSetting sortSetting;
    ListBuilder builder;
    List<Regalia> regalias;

	UnityEngine.GameObject removeObject;
    bool withFilter;

	/// <summary>
	/// Stores the builder and filter flag first, because the handlers subscribed in PrepareOnce
	/// read both fields.
	/// </summary>
	protected void Prepare(ListBuilder builder, bool withFilter)
	{
        this.builder = builder;
        this.withFilter = withFilter;
		this.Prepare();
	}

	protected override void PrepareOnce()
	{
		this.HideFooter();
		this.UseSubHeader("レガリア一覧");
		this.UseBGM(PageBgm.MyPage);

		this.PreparePart();

		//ソート設定初期化
		sortSetting = new RegaliaSortSetting();
		this.UseSortButton(OnClickSort);
        
		this.OnPrepareAsObservable().Subscribe(_ =>
        {
            this.UseBackground("MyPage/UnitBG");
			Page.manager.DisableAllButtons();

			RegaliaSortPopup.FilterSetting.Load();
			this.sortSetting.Load();
			Page.SortButtonLabel.text = this.sortSetting.SortByLabel;
            this.regalias = SingletonMonoBehaviour<UserService>.Instance.RegaliaMap.Values
                .Where(regalia => this.builder.IsVisible(regalia) && this.builder.IsFiltered(regalia))
                .ToList();

        });

        // Uses all visible regalias whether or not they pass the filter, so their icons are
        // already requested if the popup later widens the filter. Distinct drops paths shared by
        // several regalias.
        this.OnWillFetchResourceAsObservable().Subscribe(_ =>
        {
            var list = SingletonMonoBehaviour<UserService>.Instance.RegaliaMap.Values.Where(regalia => this.builder.IsVisible(regalia)).ToList();
            var paths = list.Select(regalia => regalia.IconAssetBundlePath).Distinct().ToArray();
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(paths);
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(UnitAssetPath.EmptyIconPath);
        });

		this.OnPrepareAssetBundleAsObservable().Subscribe(_ =>
        {
            this.PrepareItemList();
        });

		this.OnTeardownAsObservable().Subscribe(_ =>
        {
            this.TeardownItemList();
			Page.manager.EnableAllButtons();
		});
	}

	void PreparePart()
	{
		var tween = this.transform.Find("Tween").gameObject;
        var part = Page.Part.MoveHorizontal(tween, 1000f, 0f);
        this.AddPart(part, false);
	}
	
	void PrepareItemList()
	{
        // Creates the remove entry only once. TeardownItemList destroys it and clears the field,
        // so the next preparation builds a new one. Its click passes null to the builder's
        // onSelect.
        if (this.builder.IsRemovable && this.removeObject == null)
        {
            var item = UnityEngine.Resources.Load<GameObject>("Regalia/Prefabs/RegaliaRemoveItem");
            var itemObject = UnityEngine.GameObject.Instantiate(item) as GameObject;
            var itemButton = itemObject.GetComponent<UIButton>();
            itemButton.SetOnClick(() => this.OnClickListItem(null));
            this.removeObject = itemObject;
        }

		this.PrepareItemPool();
		this.SortItemList();
	}

	void PrepareItemPool()
	{
		// Rows and regalias are paired by index before sorting, so this needs the pool to build
		// one row per regalia in the same order.
		this.itemPool.Prepare(this.regalias);
        var poolList = this.itemPool.ItemList;
        for (var i = 0; i < poolList.Count; ++i)
        {
            var regalia = this.regalias[i];
            var row = poolList[i];
            row.SetLock(this.builder.GetLock(regalia));
            row.SetOnClick(selectItem => { this.OnClickListItem(selectItem.target); });
        }

        var allRegalias = SingletonMonoBehaviour<UserService>.Instance.RegaliaMap.Values
            .Where(regalia => this.builder.IsVisible(regalia) && !this.builder.IsFiltered(regalia))
            .ToList();
        // Picks the empty-list text. If no regalia passed the filter but at least one visible
        // regalia failed it, the filter message is used; otherwise the builder's EmptyText is
        // used.
        if (this.regalias.Count == 0 && allRegalias.Count != 0)
        {
            this.listPart.SetEmptyLabel("フィルタに適合したレガリアがありません");
        } else {
            this.listPart.SetEmptyLabel(this.builder.EmptyText);
        }
	}
	
	void TeardownItemList()
	{
        this.listPart.Teardown();
		this.itemPool.Teardown();
		if(this.removeObject != null)
		{
			UnityEngine.GameObject.Destroy (this.removeObject);
			this.removeObject = null;
		}
	}

	void OnClickListItem(Regalia regalia)
	{
        this.builder.OnSelect(regalia);
	}

	void OnClickSort()
	{
		var popup = RegaliaSortPopup.Create(this.sortSetting, this.withFilter);
		// Every sort or filter change recomputes the selection from the user's current regalias
		// and rebuilds the pool before sorting again.
		popup.OnChangeAsObservable().Subscribe(_ =>
		{
            this.regalias = SingletonMonoBehaviour<UserService>.Instance.RegaliaMap.Values
                .Where(regalia => this.builder.IsVisible(regalia) && this.builder.IsFiltered(regalia))
                .ToList();
			this.PrepareItemPool();
			this.SortItemList();
		});
		popup.Open();
	}

	void SortItemList()
	{
		Page.SortButtonLabel.text = this.sortSetting.SortByLabel;
		// Sorts the pooled rows in place by their regalia using the current setting, and the
		// scroll list is then rebuilt in that order.
		this.itemPool.ItemList.Sort((a, b) => { return this.sortSetting.Compare(a.target, b.target); } );
		this.UpdateItemList();
	}

	void UpdateItemList()
	{
		this.listPart.Clear();
        // The remove entry is added before the pooled rows, so it stays first whatever the sort.
        if (this.removeObject != null)
        {
            this.listPart.AddListItem(this.removeObject);
        }
		this.listPart.UpdateItemList(itemPool);
		this.listPart.UpdateNumberLabel();
		this.listPart.Reposition();
	}

    /// <summary>
    /// Fluent description of what a list page shows and does; each setter returns the builder for
    /// chaining. Unset selectors count as true, an unset lock checker gives no lock, and an unset
    /// onSelect ignores clicks.
    /// </summary>
    public class ListBuilder
    {
        System.Func<Regalia, bool> visibleSelector;
        System.Func<Regalia, bool> filteredSelector;
        System.Func<Regalia, string> lockChecker = null;
        System.Action<Regalia> onSelect;

	    public ListBuilder()
        {
            this.IsRemovable = false;
        }

        public bool IsRemovable { get; set; }
        public string EmptyText { get; set; }

        public bool IsVisible(Regalia regalia)
        {
            return this.visibleSelector == null || this.visibleSelector(regalia);
        }

        public bool IsFiltered(Regalia regalia)
        {
            return this.filteredSelector == null || this.filteredSelector(regalia);
        }

        public string GetLock(Regalia regalia)
        {
            if (this.lockChecker != null)
            {
                return this.lockChecker(regalia);
            }
            return null;
        }

        public void OnSelect(Regalia regalia)
        {
            if (this.onSelect != null)
            {
                this.onSelect(regalia);
            }
        }

        public ListBuilder SetIsVisible(System.Func<Regalia, bool> visibleSelector)
        {
            this.visibleSelector = visibleSelector;
            return this;
        }

        public ListBuilder SetIsFiltered(System.Func<Regalia, bool> filteredSelector)
        {
            this.filteredSelector = filteredSelector;
            return this;
        }

        public ListBuilder SetLockChecker(System.Func<Regalia, string> lockChecker)
        {
            this.lockChecker = lockChecker;
            return this;
        }

        public ListBuilder SetOnSelect(System.Action<Regalia> onSelect)
        {
            this.onSelect = onSelect;
            return this;
        }

        public ListBuilder SetRemovable(bool isRemovable)
        {
            this.IsRemovable = isRemovable;
            return this;
        }

        public ListBuilder SetEmptyLabel(string text)
        {
            this.EmptyText = text;
            return this;
        }
    }

    /// <summary>
    /// Opens the page under Page.manager.L2Object with a zero anchor and gives it the builder once
    /// the page exists. withFilter is passed on to RegaliaSortPopup.Create.
    /// </summary>
    public static void ChangePageAdditive(ListBuilder builder, bool withFilter = true)
    {
        var anchor = new Page.Anchor(0, 0, 0, 0);
        Page.GoToNextPage<RegaliaBasicListPage>("Regalia/Prefabs", "RegaliaBasicListPanel", Page.manager.L2Object, anchor, false)
            .Subscribe(page =>
            {
                page.Prepare(builder, withFilter);
            });
    }
}
