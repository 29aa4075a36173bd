using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// ギルドの権限管理. メンバーごとに追放・マスター交代・サブマスター任命を行う.
/// </summary>
public class AuthorityManagementListPage : ObservablePage
{
    private UIScrollView scrollView;
    private Transform gridTransform;
    private GameObject listItemPrefab;
    private readonly List<AuthorityManagementListItem> itemList = new List<AuthorityManagementListItem>();
    private readonly Subject<UniRx.Unit> onUpdateListItem = new Subject<UniRx.Unit>();

    private Guild Guild
    {
        get { return SingletonMonoBehaviour<UserService>.Instance.Guild; }
    }

    /// <summary>
    /// どれかのメンバーの役職が変わった（各欄のボタンの可否を更新させる）.
    /// </summary>
    public IObservable<UniRx.Unit> OnUpdateListItemAsObservable()
    {
        return onUpdateListItem.AsObservable();
    }

    public void OnUpdateListItem()
    {
        onUpdateListItem.OnNext(UniRx.Unit.Default);
    }

    /// <summary>
    /// ギルドとメンバーが更新された後、一覧を作り直す.
    /// </summary>
    public void Reload()
    {
        PrepareGuildHeader(Guild);
        TeardownList();
        PrepareList();
    }

    protected override void PrepareOnce()
    {
        UseBGM(PageBgm.GuildBgm);
        HideHeader();
        UseGuildHeader(false);
        UseGuildSubHeader("権限管理");
        UseBackground("Mypage/GuildCategoryBG_1");

        scrollView = transform.Find("AuthorityManagementList/Scroll View").GetComponent<UIScrollView>();
        gridTransform = scrollView.transform.Find("grid");
        listItemPrefab = Resources.Load<GameObject>("Realm/Prefabs/AuthorityManagementListItem");

        var listObject = transform.Find("AuthorityManagementList").gameObject;
        AddPart(listObject, transform.TransformPoint(new Vector3(1000, 0, 0)), transform.TransformPoint(Vector3.zero));

        OnWillFetchResourceAsObservable().Subscribe(_ =>
        {
            foreach (var member in Guild.Members)
            {
                ResourceService.Instance.WillFetch(member.LeaderUnit.IconAssetBundlePath);
                ResourceService.Instance.WillFetch(member.Degree.AssetBundlePath);
            }
        });

        OnActivateAsObservable().Subscribe(_ => PrepareList());

        OnTeardownAsObservable().Subscribe(_ => TeardownList());
    }

    private void PrepareList()
    {
        foreach (var member in Guild.Members)
        {
            var itemObject = NGUITools.AddChild(gridTransform.gameObject, listItemPrefab);
            var item = itemObject.GetComponent<AuthorityManagementListItem>();
            item.Prepare(this, member);
            itemList.Add(item);
        }
        gridTransform.GetComponent<UIGrid>().Reposition();
        scrollView.ResetPosition();
    }

    private void TeardownList()
    {
        foreach (var item in itemList)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        itemList.Clear();
    }
}
