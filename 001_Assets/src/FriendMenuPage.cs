/*
 * A friends menu page that slides in its content and shows the count of new friend applications as
 * a badge. Its four tap handlers open the friend list, search or application pages. Each handler
 * pushes this page onto the shared stack, tears down the current page, instantiates a prefab under
 * the L2 layer and calls Prepare on the new page.
 */
using UnityEngine;

public class FriendMenuPage : Page
{
    public override void Prepare()
    {
        // WasteEnergy is paired with RestituteEnergy, which runs only after the slide-in finishes,
        // so the two calls bracket both the asset loading and the entrance animation.
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
        UseSubHeader ("フレンドメニュー");
        UseBackground("MyPage/Common");
        // Nothing touches child objects until the asset bundle promise resolves. After that the
        // parts and badge are set up, the buttons are re-enabled, and the page is marked prepared
        // and enabled before it slides in.
        PrepareAssetBundle().Done(() => {
            PreparePart();
            PrepareBadge();
            manager.EnableAllButtons();
            Prepared();
            Enable();
            SlideInAll().Done(() => {
                SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
            });
        });
    }

    public override void Teardown()
    {
        // Disable runs only when the slide-out completes, so the page stays visible for its whole
        // exit animation.
        SlideOutAll().Done(() => {
            Disable();
        });
    }

    private void PreparePart()
    {
        var slideObject = transform.Find("Tween").gameObject;
        // The start point is 1000 units to the right in local space, converted to world space, so
        // the Tween child slides in from the right and stops at the page origin.
        AddPart(slideObject,
            transform.TransformPoint(new Vector3(1000, 0, 0)),
            transform.TransformPoint(Vector3.zero));
    }
    
    public void OnListTap()
    {
        // Pushing before the teardown is what lets a later back step return to this page.
        stack.Push(this);
        current.Teardown();

        var offset = new Anchor(0, 193, 0, -193);

        var obj = PreparePrefab("OtherMenu/Prefabs/Friend",
                                "FriendList",
                                manager.L2Object,
                                offset,
                                false);

        var page = obj.GetComponent<FriendListPage>();

        // Three handlers share the FriendList prefab; only the ListType passed to Prepare differs.
        page.Prepare(FriendListPage.ListType.Friends);
    }

    public void OnSearchTap()
    {
        stack.Push(this);
        current.Teardown();

        var offset = new Anchor(0, 193, 0, -193);

        var obj = PreparePrefab("OtherMenu/Prefabs/Friend",
                                "FriendSearch",
                                manager.L2Object,
                                offset,
                                false);

        var page = obj.GetComponent<FriendSearchPage>();

        page.Prepare();
    }

    public void OnPendingApplicationsTap()
    {
        stack.Push(this);
        current.Teardown();

        var offset = new Anchor(0, 193, 0, -193);

        var obj = PreparePrefab("OtherMenu/Prefabs/Friend",
                                "FriendList",
                                manager.L2Object,
                                offset,
                                false);

        var page = obj.GetComponent<FriendListPage>();

        page.Prepare(FriendListPage.ListType.PendingApplications);
    }

    public void OnMyApplicationsTap()
    {
        stack.Push(this);
        current.Teardown();

        var offset = new Anchor(0, 193, 0, -193);

        var obj = PreparePrefab("OtherMenu/Prefabs/Friend",
                                "FriendList",
                                manager.L2Object,
                                offset,
                                false);

        var page = obj.GetComponent<FriendListPage>();

        page.Prepare(FriendListPage.ListType.MyApplications);
    }

    private void PrepareBadge()
    {
        // The count is copied once per Prepare, so it does not change while the page stays open.
        FriendApplicationBadge.Count = SingletonMonoBehaviour<UserService>.Instance.Badge.NewFriendApplicationCount;
    }

    private CommonBadgeComponent friendApplicationBadge;

    public CommonBadgeComponent FriendApplicationBadge
    {
        get
        {
            // Lazily resolved from the scene object named L2 through a fixed child path. The
            // component is added on first access and cached in the field, so later reads reuse it.
            // If any segment of the path is missing, the Find chain yields null and the
            // dereference throws.
            return friendApplicationBadge ??
                (friendApplicationBadge =
                 GameObject.Find("L2").transform.Find("FriendMenu/Tween/list/Scroll View/grid/4/PendingApplications/CommonBadge").gameObject.AddComponent<CommonBadgeComponent>());
        }
    }
}
