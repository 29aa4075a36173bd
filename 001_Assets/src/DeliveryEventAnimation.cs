/*
 * Drives a three-stage delivery result sequence built from prefabs: an opening scene with a
 * navigator character, a popup listing every result item, then one reward popup per achieved
 * bonus. Prepare instantiates and configures the opening and popup objects under
 * Page.manager.L5Object and leaves them hidden. Play, run as a coroutine, shows each stage, waits
 * for a left click, and destroys that stage before the next. Each prefab and scene object is
 * reached through a property that creates it on first use and caches it, and story ids of bonuses
 * with a normal story are collected in Parameter.BonusStoryIdQueue while Play runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using API;
using Story;
using UniLinq;
using UnityEngine;
using UniRx;
using static DeliveryEvent;

public class DeliveryEventAnimation
{
    private GameObject deliveryOpeningPrefab;
    private GameObject deliveryPopupPrefab;
    private GameObject deliveryPopupItemPrefab;
    private GameObject deliveryBonusPrefab;

    private Transform deliveryOpeningTransform;
    private Transform deliveryOpeningStoryTransform;
    private Transform deliveryPopupTransform;
    private Transform deliveryPopupItemTransform;
    private Transform deliveryBonusTransform;

    /// <summary>
    /// Prefab names, also used to name the instantiated objects.
    /// </summary>
    private static readonly string OPENING_PREFAB_NAME = "LoginBonus";
    private static readonly string DELIVERY_POPUP_PREFAB_NAME = "CaravanGacha";
    private static readonly string DELIVERY_POPUP_ITEM_PREFAB_NAME = "CaravanGachaItem";
    private static readonly string DELIVERY_BONUS_PREFAB_NAME = "MissionBonusItem";

    public Parameter parameter;
    public EventContext context;

    /// <summary>
    /// Input for the sequence: Results fills the item popup, DeliveryBonusList (may be null) drives
    /// the bonus stage, and BonusStoryIdQueue receives story ids during Play.
    /// </summary>
    public class Parameter
    {
        public Parameter() {
            BonusStoryIdQueue = new Queue<int> ();
        }

        public List<DeliveryResultResponse> Results { get; set; }
        public List<DeliveryResultResponse> DeliveryBonusList { get; set; }
        public Queue<int> BonusStoryIdQueue { get; set; }
    }

    /// <summary>
    /// Requires Results to be set; PrepareDeliveryPopup builds one row per result.
    /// </summary>
    public int ResultCount {
        get { return parameter.Results.Count; }
    }

    /// <summary>
    /// Returns the field when set, otherwise loads the prefab from Resources by path.
    /// </summary>
    private GameObject DeliveryOpeningPrefab {
        get {
            return deliveryOpeningPrefab ??
                    Resources.Load<GameObject>(string.Format("MyPage/Prefabs/{0}", OPENING_PREFAB_NAME));
        }
    }

    public GameObject DeliveryPopupPrefab {
        get {
            return deliveryPopupPrefab ??
                    Resources.Load<GameObject>(string.Format("CaravanEvent/Prefabs/{0}", DELIVERY_POPUP_PREFAB_NAME));
        }
    }

    public GameObject DeliveryPopupItemPrefab {
        get {
            return deliveryPopupItemPrefab ??
                    Resources.Load<GameObject>("CaravanEvent/Prefabs/CaravanGachaItem");
        }
    }

    public GameObject DeliveryBonusPrefab {
        get {
            return deliveryBonusPrefab ??
            Resources.Load<GameObject>(string.Format("MyPage/Prefabs/{0}", DELIVERY_BONUS_PREFAB_NAME));
        }
    }

    /// <summary>
    /// Instantiates the opening prefab as a child of L5Object on first access and caches the
    /// transform; DeliveryOpeningStoryTransform and every opening method go through here.
    /// </summary>
    private Transform DeliveryOpeningTransform {
        get {
            if (deliveryOpeningTransform == null) {
                deliveryOpeningTransform = NGUITools.AddChild(Page.manager.L5Object, DeliveryOpeningPrefab).transform;
                deliveryOpeningTransform.name = OPENING_PREFAB_NAME;
            }
            return deliveryOpeningTransform;
        }
    }

    /// <summary>
    /// The TotalLoginBonus child of the opening object, cached after the first lookup; it holds the
    /// actor and the speech balloon.
    /// </summary>
    private Transform DeliveryOpeningStoryTransform {
        get {
            if (deliveryOpeningStoryTransform == null) {
                deliveryOpeningStoryTransform = DeliveryOpeningTransform.Find("TotalLoginBonus");
            }
            return deliveryOpeningStoryTransform;
        }
    }

    public Transform DeliveryPopupTransform {
        get {
            if (deliveryPopupTransform == null) {
                deliveryPopupTransform = NGUITools.AddChild(Page.manager.L5Object, DeliveryPopupPrefab).transform;
                deliveryPopupTransform.name = DELIVERY_POPUP_PREFAB_NAME;
            }
            return deliveryPopupTransform;
        }
    }

    /// <summary>
    /// Container that PrepareDeliveryPopup fills with result rows, found inside the popup instance.
    /// </summary>
    public Transform DeliveryPopupItemTransform {
        get {
            if (deliveryPopupItemTransform == null) {
                deliveryPopupItemTransform = DeliveryPopupTransform.Find("Animation/PopUp/Item");
            }
            return deliveryPopupItemTransform;
        }
    }

    /// <summary>
    /// Created on first access, which is the first ShowBonusItem call or, with an empty bonus list,
    /// HideBonusItem itself.
    /// </summary>
    public Transform DeliveryBonusTransform {
        get {
            if (deliveryBonusTransform == null) {
                deliveryBonusTransform = NGUITools.AddChild(Page.manager.L5Object, DeliveryBonusPrefab).transform;
                deliveryBonusTransform.name = DELIVERY_BONUS_PREFAB_NAME;
            }
            return deliveryBonusTransform;
        }
    }

    public DeliveryEventAnimation(Parameter parameter) {
        this.parameter = parameter;
    }

    /// <summary>
    /// The context must be set before the actor setup, which reads DeliverySummary; the popup is
    /// built last and left hidden.
    /// </summary>
    public void Prepare(EventContext context)
    {
        this.context = context;

        PrepareDeliveryOpeningTransform();
        PrepareDeliveryOpeningActor();
        PrepareDeliveryPopup();
    }

    /// <summary>
    /// Hides all four child panels; ShowDeliveryOpening later re-enables only TotalLoginBonus.
    /// </summary>
    public void PrepareDeliveryOpeningTransform()
    {
        DeliveryOpeningTransform.Find("NormalLoginBonus").gameObject.SetActive(false);
        DeliveryOpeningTransform.Find("StartDashLoginBonus").gameObject.SetActive(false);
        DeliveryOpeningTransform.Find("EventBonus").gameObject.SetActive(false);
        DeliveryOpeningTransform.Find("TotalLoginBonus").gameObject.SetActive(false);
    }

    public void PrepareDeliveryOpeningActor()
    {
        var actor = DeliveryOpeningStoryTransform.Find("PopUp/Actor");
        var bodyTransform = actor.Find("Body/Sprite");
        var faceTransform = actor.Find("Body/Face");
        var bodySprite = bodyTransform.GetComponent<UI2DSprite>();
        var faceSprite = faceTransform.GetComponent<UI2DSprite>();

        // A navigator for the GACHA page type supplies the body image, the face, the face offset
        // and the balloon text.
        var navigator = context.DeliverySummary.SampleNavigator(DeliveryEventSummary.Navigator.PageType.GACHA);
        bodySprite.sprite2D = ResourceService.Instance.LoadSprite(AssetPath.StoryImagePath(navigator.ImageId));
        faceSprite.sprite2D = ResourceService.Instance.LoadSprite(AssetPath.StoryFacePath(navigator.ImageId), navigator.FaceId);

        var characterPosition = ResourceService.Instance.LoadScriptableObject<CharacterPositionModel>(AssetPath.ImagePositionModelPath(navigator.ImageId));
        // The face is moved to the position stored in the image's position model before
        // MakePixelPerfect resizes it to the sprite.
        faceTransform.localPosition = characterPosition.positionData.facePosition;
        faceSprite.MakePixelPerfect ();

        Transform label = DeliveryOpeningStoryTransform.Find("PopUp/Balloon/Label");
        label.GetComponent<UILabel>().text = navigator.Text;
    }

    ///
    /// デリバリーのガチャ結果ポップアップ
    ///
    public void PrepareDeliveryPopup()
    {
        for (int i = 0; i < ResultCount; i++) {
            GameObject itemObject = NGUITools.AddChild(DeliveryPopupItemTransform.gameObject, DeliveryPopupItemPrefab);
            Transform itemTransform = itemObject.transform;

            // Rows are named 1, 2, 3 and so on, following result order.
            itemObject.name = (i + 1).ToString();
            itemObject.SetActive(true);

            var res = parameter.Results[i];

            PrefabAnchor iconAnchor = itemTransform.FindComponent<PrefabAnchor> ("ItemIcon");
            var itemIcon = iconAnchor.GetInstance<ItemIconPart> ();
            itemIcon.Prepare ((ItemType)res.ItemTypeId, res.ChildMasterId, res.Params);
            var itemLabel = itemTransform.FindComponent<UILabel> ("Label");
            itemLabel.text = string.Format ("×{0}", res.Count);
        }

        // The grid is optional; when present it lays out the new rows.
        UIGrid grid = DeliveryPopupItemTransform.GetComponent<UIGrid> ();
        if (grid != null) {
            grid.Reposition ();
        }
        // The popup stays hidden until ShowItemPopup.
        DeliveryPopupTransform.gameObject.SetActive (false);
    }

    /// <summary>
    /// Queues asset bundle fetches for every result and bonus item; DeliveryBonusList is skipped
    /// when null.
    /// </summary>
    public void WillFetchDeliveryAnimationResouce()
    {
        foreach (DeliveryResultResponse res in parameter.Results) {
            Item.WillFetchAssetBundle ((ItemType)res.ItemTypeId, res.ChildMasterId, res.Params);
        }
        if (parameter.DeliveryBonusList != null) {
            foreach (DeliveryResultResponse res in parameter.DeliveryBonusList) {
                Item.WillFetchAssetBundle ((ItemType)res.ItemTypeId, res.ChildMasterId, res.Params);
            }
        }
    }

    /// <summary>
    /// Each stage waits a fixed delay before listening for a click; the click stream is created
    /// only after the delay, so a click during the delay does not count.
    /// </summary>
    public IEnumerator Play()
    {
        ShowDeliveryOpening();
        yield return new WaitForSeconds(1.5f);
        yield return MouseDownOnceStream().StartAsCoroutine();

        HideDeliveryOpening();
        ShowItemPopup();
        yield return new WaitForSeconds(2.0f);
        yield return MouseDownOnceStream().StartAsCoroutine();

        HideItemPopup();

        // デリバリー達成ボーナス演出
        if (parameter.DeliveryBonusList != null) {
            // One click per bonus; each ShowBonusItem overwrites the title and icon of the same
            // popup.
            foreach (var bonus in parameter.DeliveryBonusList) {
                // Only bonuses with a normal story add an id to the queue.
                var story = context.DeliverySummary.GetNormalStory (bonus.DeliveryBonusId);
                if (story != null) {
                    parameter.BonusStoryIdQueue.Enqueue (story.StoryId);
                }
                ShowBonusItem (bonus);
                yield return MouseDownOnceStream().StartAsCoroutine();
            }
            // Destroyed once after the loop, not once per bonus.
            HideBonusItem ();
        }
    }

    private void ShowDeliveryOpening()
    {
        DeliveryOpeningTransform.gameObject.SetActive(true);
        DeliveryOpeningStoryTransform.gameObject.SetActive(true);
        DeliveryOpeningStoryTransform.Find("PopUp/GetItem").gameObject.SetActive(false);
    }

    private void HideDeliveryOpening()
    {
        // Destroying the opening also removes the cached story transform beneath it.
        UnityEngine.Object.Destroy(DeliveryOpeningTransform.gameObject);
    }

    private void ShowItemPopup()
    {
        SoundEffect.PlaySE (AudioService.Instance, SoundEffect.Key.GetItem);
        DeliveryPopupTransform.gameObject.SetActive(true);
    }

    private void HideItemPopup()
    {
        UnityEngine.Object.Destroy(DeliveryPopupTransform.gameObject);
    }

    // 達成報酬報酬取得演出
    private void ShowBonusItem(DeliveryResultResponse bonusItem)
    {
        var getItem = DeliveryBonusTransform.Find ("PopUp/GetItem");
        Transform title = getItem.Find("Title");
        Transform itemIcon = getItem.Find("ItemIcon");
        title.GetComponent<UILabel>().text = "達成報酬GET!";
        itemIcon.GetComponent<UI2DSprite> ().sprite2D = Item.FindSprite ((ItemType)bonusItem.ItemTypeId, bonusItem.ChildMasterId, bonusItem.Params);
    }

    private void HideBonusItem()
    {
        UnityEngine.Object.Destroy(DeliveryBonusTransform.gameObject);
    }

    /// <summary>
    /// Emits once, on the first frame the left mouse button goes down, then completes, which ends
    /// the wait in Play.
    /// </summary>
    private IObservable<long> MouseDownOnceStream()
    {
        return Observable.EveryUpdate().Where (_ => Input.GetMouseButtonDown (0)).First ();
    }
}
