/*
 * Builds a paged carousel of dress-up list items. Items are split into pages of LIST_ITEM_COUNT,
 * and each page is a child of the grid named by its 1-based number. Within a page, items sit in a
 * two-line layout of six columns. Page names are parsed back into numbers to decide which arrow
 * buttons to show and which page the arrows center on. PrepareCache must run before PrepareView.
 * TeardownView destroys the pages and clears cachedListItems, which DressUpController.FindListItem
 * searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DressUpCarousel : DressUpController
{
    static readonly int LIST_ITEM_COUNT = 12;

    GameObject listRowPrefab; //一覧のグリッド生成用プレハブ
    GameObject listItemPrefab; //一覧の項目生成用プレハブ
    GameObject emptyMessageObject;
    GameObject currentCenteredObject; //現在センタリングしちょるグリッドのオブジェ
    UIButton rightArrowButton; //リストを移動させる右矢印ボタン
    UIButton leftArrowButton; //リストを移動させる左矢印ボタン
    UIScrollView carouselScrollView;
    UIGrid carouselGrid; //着せ替えアイテムのカルーセルグリッド
    UICenterOnChild carouselCenterOnChild;
    /// <summary>
    /// Holds every item created by PrepareView, across all pages, in model order; DressUpController
    /// looks items up here to refresh their view.
    /// </summary>
    public List<DressUpListItem> cachedListItems;

    public void PrepareCache()
    {
        carouselScrollView = transform.Find("Scroll View").GetComponent<UIScrollView>();
        carouselGrid = transform.Find("Scroll View/grid").GetComponent<UIGrid>();
        carouselCenterOnChild = transform.Find("Scroll View/grid").GetComponent<UICenterOnChild>();
        listRowPrefab = Resources.Load<GameObject>("Units/Prefabs/ChangeOfClothesListRow");
        listItemPrefab = Resources.Load<GameObject>("Units/Prefabs/ChangeOfClothesListItem");
        emptyMessageObject = transform.Find("Empty").gameObject;
        rightArrowButton = transform.Find("listArrow/R/arrowR").GetComponent<UIButton>();
        leftArrowButton = transform.Find("listArrow/L/arrowL").GetComponent<UIButton>();
    }

    public void PrepareView(List<DressUpListItemModel> listItemModelList)
    {
        cachedListItems = new List<DressUpListItem>(); 

        // 1行につきLIST_ITEM_COUNT個のアイテムを表示する
        int rowCount = (listItemModelList.Count - 1) / LIST_ITEM_COUNT + 1;
        for (int row = 0; row < rowCount; row++)
        {
            var rowPosition = new Vector3(850 * row, 0, 0); //786だと中途半端なスクロール量にしたいので850px離す
            var listRowObject = (GameObject)Instantiate(listRowPrefab, rowPosition, Quaternion.identity);
            // Passing false keeps rowPosition as the page's local position under the grid.
            listRowObject.transform.SetParent(carouselGrid.transform, false);
            // OnCenter and OnArrowClick rely on this numeric name, reading it with int.Parse and
            // finding pages with Transform.Find.
            listRowObject.name = (row + 1).ToString();
            var subItemList = listItemModelList.Skip(row * LIST_ITEM_COUNT).Take(LIST_ITEM_COUNT);

            subItemList.ForEachWithIndex((listItemModel, i) =>
            {
                //1アイテムの表示をし始める位置
                var position = new Vector3(
                    -250 + 100 * (i % (LIST_ITEM_COUNT / 2)),
                    56 - 112 * (i / (LIST_ITEM_COUNT / 2)),
                    0
                );
                var itemObject = (GameObject)Instantiate(listItemPrefab, position, Quaternion.identity);
                itemObject.transform.SetParent(listRowObject.transform, false);
                var listItem = itemObject.GetComponent<DressUpListItem>();
                listItem.Prepare(this.Unit, listItemModel);
                cachedListItems.Add(listItem);
            });
        }

        this.emptyMessageObject.SetActive(listItemModelList.Count <= 0);

        //カルーセルのセンタリング設定
        var flickCarousel = carouselGrid.gameObject.AddMissingComponent<FlickCarouselComponent>();
        flickCarousel.Prepare(carouselCenterOnChild, 0);
        flickCarousel.onFlick = _ =>
                                {
                                    SoundEffect.PlaySE(AudioService.Instance, SoundEffect.Key.SwipeNormal);
                                };
        carouselCenterOnChild.onCenter = (centeredObject) =>
        {
            this.OnCenter(centeredObject);
        };

        //リストの移動
        leftArrowButton.SetOnClick(() => this.OnArrowClick(leftArrowButton.gameObject));
        rightArrowButton.SetOnClick(() => this.OnArrowClick(rightArrowButton.gameObject));
    }

    public void TeardownView()
    {
        NGUITools.DestroyChildren(carouselGrid.transform);
        cachedListItems.Clear();
    }

    public void OnCenter(GameObject centeredObject)
    {
        // Ignored so that a null center leaves the arrows and currentCenteredObject unchanged.
        if (centeredObject == null)
        {
            return;
        }

        this.rightArrowButton.gameObject.SetActive(true);
        this.leftArrowButton.gameObject.SetActive(true);

        var centerObjectNumber = int.Parse(centeredObject.name);
        //リストの先頭、最後尾だったらそっち方向の移動ボタンを消しとく
        if (centerObjectNumber == 1) {
            this.leftArrowButton.gameObject.SetActive(false);
        }

        // The page count is the grid's child count; with a single page, both arrows end up hidden.
        if (centerObjectNumber == carouselGrid.GetChildList().Count) {
            this.rightArrowButton.gameObject.SetActive(false);
        }

        // OnArrowClick reads this field, so an arrow click before any OnCenter call would
        // dereference null.
        currentCenteredObject = centeredObject;
    }

    public void OnArrowClick(GameObject gameObject)
    {
        var centerObjectNumber = int.Parse(currentCenteredObject.name);

        //左矢印か右矢印っぽい名前のオブジェが間違って生成されていたら処理を無視
        if (gameObject.name == "arrowL" && centerObjectNumber > 1)
        {
            centerObjectNumber--;
        }
        if (gameObject.name == "arrowR" && centerObjectNumber < carouselGrid.GetChildList().Count)
        {
            centerObjectNumber++;
        }

        var arrowedGrid = carouselGrid.transform.Find(centerObjectNumber.ToString());
        carouselCenterOnChild.CenterOn(arrowedGrid);
    }
}
