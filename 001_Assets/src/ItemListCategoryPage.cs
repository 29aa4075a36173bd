/*
 * Menu page offering two item-list categories, regular items and change-of-clothes items. Each
 * button pushes this page onto the page stack, tears it down, then creates and prepares the chosen
 * list panel from the same prefab folder under the L2 object.
 */
using UniRx;
using UnityEngine;

public class ItemListCategoryPage : ObservablePage
{
    public static ItemListCategoryPage Create()
    {
        var anchor = new Anchor(0, 193, 0, -193);
        var transform = PreparePrefab("OtherMenu/Prefabs/Item",
                                      "ItemListCategoryPanel", Page.manager.L2Object, anchor);
        return transform.GetComponent<ItemListCategoryPage>();
    }

    protected override void PrepareOnce()
    {
        UseSubHeader("もちもの");

        UseBGM(PageBgm.MyPage);
        UseBackground("MyPage/Common");

        PreparePart();

        var itemListBtn = transform.Find("ItemListCategory/Item").GetComponent<UIButton>();
        itemListBtn.SetOnClick(() =>
        {
            // The push comes before Teardown so this page stays on the stack beneath the panel
            // created next.
            Page.stack.Push(this);
            Teardown();
            var anchor = new Anchor(0, 0, 0, -193);
            var transform = PreparePrefab("OtherMenu/Prefabs/Item",
                                          "ItemListPanel", Page.manager.L2Object, anchor);
            transform.GetComponent<ItemListPage>().Prepare();
        });

        var changeOfClothesBtn = transform.Find("ItemListCategory/ChangeOfClothes").GetComponent<UIButton>();
        // Same flow as the item button, but it builds the dress-up list panel and prepares a
        // DressupItemListPage.
        changeOfClothesBtn.SetOnClick(() =>
        {
            Page.stack.Push(this);
            Teardown();
            var anchor = new Anchor(0, 0, 0, -193);
            var transform = PreparePrefab("OtherMenu/Prefabs/Item",
                                          "ChangeOfClothesItemListPanel", Page.manager.L2Object, anchor);
            transform.GetComponent<DressupItemListPage>().Prepare();
        });
    }

    private void PreparePart()
    {
        var part = transform.Find("ItemListCategory").gameObject;
        // Registers the category block with two page-space points, x 1000 and x 0, converted to
        // world space.
        AddPart(part,
                transform.TransformPoint(new Vector3(1000, 0, 0)),
                transform.TransformPoint(new Vector3(0, 0, 0)));
    }
}
