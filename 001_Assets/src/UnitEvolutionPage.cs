/*
 * Shows the evolution targets of one owned unit in a carousel, lets the player pick a target,
 * checks materials and coins, and sends the evolution request. Prepare(string) builds one preview
 * unit per evolution map, then Prepare() loads asset bundles and builds the carousel. Carousel
 * items are named by their index, and centering one updates carouselItemIndex, the arrows, the
 * footer cost and the OK button together. After confirmation, the server response replaces entries
 * in UserService's unit map and the evolution animation plays. The page stack is then rebuilt to
 * show the new unit's detail page, followed by the awake and reward popups.
 */
using API;
using System;
using System.Collections.Generic;
using UnityEngine;
using Promises;
using UniRx;

public class UnitEvolutionPage : Page
{
    /// <summary>
    /// Owned unit being evolved; its EvolutionMaps order matches evolutionUnitList and the carousel
    /// item names.
    /// </summary>
    private Unit baseUnit;
    /// <summary>
    /// Preview units, one per evolution map in the same order, built in Prepare(string).
    /// </summary>
    private List<Unit> evolutionUnitList;
    /// <summary>
    /// Index of the centered carousel item. It selects the evolution map and is parsed back from
    /// the centered object's name.
    /// </summary>
    private int carouselItemIndex;

    private UIScrollView carouselScrollView;
    private UIGrid carouselGrid;
    private UICenterOnChild carouselCenterOnChild;
    private FlickCarouselComponent flickCarousel;

    private GameObject arrowRightObject;
    private GameObject arrowLeftObject;

    private GameObject branchRightObject;
    private GameObject branchLeftObject;

    /// <summary>
    /// Set right before Teardown runs after a finished evolution, because the animation already
    /// slid the parts out.
    /// </summary>
    private bool disableSlideOut;

    /// <summary>
    /// True only when every required item of the selected map is held at count × SeedUnitCount and
    /// the coins suffice. Example: a requirement count of 3 with SeedUnitCount 2 needs at least 6
    /// of that material. A material not held counts as 0. An empty requirement list leaves only the
    /// coin check.
    /// </summary>
    private bool CanEvolution
    {
        get
        {
            var evolutionMap = this.baseUnit.EvolutionMaps[this.carouselItemIndex];
            var requiredItems = evolutionMap.RequiredItems;

            var equipwments = UserService.Instance.ItemList.FindAll(item => item is EvolutionMaterial);

            var hasEnoughRequiredItems = true;
            foreach (Dictionary<string, object> requiredItem in requiredItems)
            {
                // The "id" and "count" entries of each requirement dictionary are cast straight to
                // int.
                var index = equipwments.FindIndex(item => item.Id == (int)requiredItem["id"]);
                var isExist = index >= 0;
                var count = !isExist ? 0 : equipwments[index].Count;

                var hasRequiredItem = count >= (int)requiredItem["count"] * this.EvolutionCarouselItem.SeedUnitCount;
                if (!hasRequiredItem)
                {
                    hasEnoughRequiredItems = false;
                    break;
                }
            }

            return hasEnoughRequiredItems && this.IsPossessedCoin();
        }
    }

    /// <summary>
    /// Coins must cover Cost × SeedUnitCount; for example, a cost of 10000 with 2 seeds needs
    /// 20000.
    /// </summary>
    private bool IsPossessedCoin()
    {
        var evolutionMap = this.baseUnit.EvolutionMaps[this.carouselItemIndex];
        var myCoin = UserService.Instance.Player.Coin;
        return myCoin >= (evolutionMap.Cost * this.EvolutionCarouselItem.SeedUnitCount);
    }

    /// <summary>
    /// Finds the carousel child named after carouselItemIndex, which relies on PrepareCarousel
    /// naming each instance by its index.
    /// </summary>
    private EvolutionCarouselItem EvolutionCarouselItem
    {
        get
        {
            return this.carouselGrid.transform.Find(this.carouselItemIndex.ToString())
                .GetComponent<EvolutionCarouselItem>();
        }
    }

    /// <summary>
    /// Each preview is a clone with awake count and dressup cleared and the target's master data
    /// applied. Its level is the one the base unit's total exp reaches on the clone, for the target
    /// unit. This overload sets baseUnit, so it must run before Prepare().
    /// </summary>
    public void Prepare(string unitId)
    {
        this.baseUnit = UserService.Instance.UnitMap[unitId];
        this.carouselItemIndex = 0;
        this.evolutionUnitList = new List<Unit>();
        baseUnit.EvolutionMaps.ForEachWithIndex((evolutionMap, i) =>
        {
            var unit = this.baseUnit.Clone();
            unit.AwakeCount = 0;
            unit.SetMasterData(evolutionMap.EvolutionUnit);
            unit.DressupMap = null;
            var level = CompositeInfo.ComputeLevelFromTotalExp(unit, this.baseUnit.TotalExp);
            unit.SetLevelAndUpdateParameter(level);
            this.evolutionUnitList.Add(unit);
        });
        Prepare();
    }

    public override void Prepare()
    {
        // Paired with RestituteEnergy, which runs only after the slide-in finishes.
        PerformanceService.Instance.WasteEnergy(this);

        UseSubHeader("ユニット進化");
        UseBackground("MyPage/UnitBG");
        UseFunctionFooter(FunctionFooterMode.Evolution);

        PreparePart();
        Prepared();
        // Caches the scroll view, grid, arrows and branches before the bundle callback uses them.
        PrepareCache();
        disableSlideOut = false;

        // The carousel, arrows, footer and OK state are built only once the queued bundles are
        // ready, because the carousel items and previews use them.
        this.PrepareAssetBundle().Done(() =>
        {
            Enable();

            PrepareCarousel();
            PrepareArrow();
            PrepareFunctionFooter();
            PrepareOkEnable();

            SlideInAll().Done(() => PerformanceService.Instance.RestituteEnergy(this));
        });
    }

    public override void Teardown()
    {
        // If the bundles never finished loading, the carousel was never built, so only the bundles
        // are released.
        if (!IsAssetBundleLoaded)
        {
            ForceTeardownAssetBundle();
            Disable();
            return;
        }

        if (disableSlideOut)
        {
            TeardownCarousel();
            Disable();
        }
        else
        {
            SlideOutAll().Done(() =>
            {
                TeardownCarousel();
                Disable();
            });
        }
    }

    /// <summary>
    /// An arrow whose name ends in L or R moves the index by one. If no child has that name,
    /// nothing happens. Centering fires onCenter, which updates carouselItemIndex.
    /// </summary>
    public void OnArrowClick(GameObject gameObject)
    {
        var nextItem = this.carouselItemIndex;
        if (gameObject.name.EndsWith("L"))
        {
            nextItem -= 1;
        }
        if (gameObject.name.EndsWith("R"))
        {
            nextItem += 1;
        }
        Transform child = this.carouselGrid.transform.Find(nextItem.ToString());
        if (child != null)
        {
            this.carouselCenterOnChild.CenterOn(child);
        }
    }

    public void OnOkClick()
    {
        // Does nothing unless CanEvolution holds. The request is sent only after the confirmation
        // popup's Done fires.
        if (this.CanEvolution)
        {
            var message = "";
            message += string.Format("[fa5541]{0}({1}覚醒)[-]を進化させます",
                this.baseUnit.Name, this.EvolutionCarouselItem.EvolutionAwakeCount);

            // Adds a line when the base unit has more awakenings than the chosen evolution awake
            // count.
            if (this.baseUnit.AwakeCount > this.EvolutionCarouselItem.EvolutionAwakeCount)
            {
                message += "\n[fa5541]進化させなかった分の覚醒数はメダルに交換されます[-]";
            }

            message += "\nよろしいですか？";

            Popup.Instance.Open(message)
                .Done(() => this.ExecuteEvolutionUnit());
        }
    }

    private void PreparePart()
    {
        GameObject part = base.transform.Find("UnitEvolution/Tween").gameObject;
        // The part slides between x 1000 and x 0 at y -48 in the parent's space.
        var inPosition = part.transform.parent
            .TransformPoint(new Vector3(1000f, -48f, 0f));
        var outPosition = part.transform.parent
            .TransformPoint(new Vector3(0f, -48f, 0f));
        AddPart(part, inPosition, outPosition);
    }

    private void PrepareCache()
    {
        // These paths must match the page prefab's hierarchy; a missing node throws when the
        // lookup result is used.
        var scrollViewTransform = transform.Find("UnitEvolution/Tween/Scroll View");
        this.carouselScrollView = scrollViewTransform.GetComponent<UIScrollView>();
        this.carouselGrid = scrollViewTransform.Find("Grid").GetComponent<UIGrid>();
        this.carouselCenterOnChild = scrollViewTransform.Find("Grid").GetComponent<UICenterOnChild>();
        this.flickCarousel = scrollViewTransform.Find("Grid").GetComponent<FlickCarouselComponent>();

        var arrowParentTransform = transform.Find("UnitEvolution/Tween/listArrow");
        this.arrowRightObject = arrowParentTransform.Find("arrowR").gameObject;
        this.arrowLeftObject = arrowParentTransform.Find("arrowL").gameObject;

        var branchParentTransform = transform.Find("UnitEvolution/Tween/EvolutionBranch");
        this.branchRightObject = branchParentTransform.Find("EvolutionBranchR").gameObject;
        this.branchLeftObject = branchParentTransform.Find("EvolutionBranchL").gameObject;
    }

    private void PrepareFunctionFooter()
    {
        var evolutionMap = this.baseUnit.EvolutionMaps[this.carouselItemIndex];
        var evolutionTransform = FunctionFooterObject.transform.Find("Evolution");
        // The cost label gets one of two NGUI color tags, depending on IsPossessedCoin.
        var color = !this.IsPossessedCoin() ? "[fa9696]" : "[46fda6]";
        var needCoin = evolutionMap.Cost * this.EvolutionCarouselItem.SeedUnitCount;
        var display = string.Format("{0}{1}", color, needCoin.NumberWithDelimiter());
        evolutionTransform.Find("Cost/Number")
            .GetComponent<UILabel>().text = display;

        var okEventDelegate = new EventDelegate(this, "OnOkClick");
        var okButton = evolutionTransform.Find("OkButton")
            .GetComponent<UIButton>();
        // Clearing first stops repeated calls from stacking handlers. This method reruns on each
        // centering and awake count change.
        okButton.onClick.Clear();
        okButton.onClick.Add(okEventDelegate);
        okButton.transform.GetComponent<SoundEffectComponent>().AddMissingEvent();
    }

    private void PrepareOkEnable()
    {
        var evolutionTransform = FunctionFooterObject.transform.Find("Evolution");
        // When evolution is not possible, the button is disabled and its label gets an extra color
        // tag.
        if (this.CanEvolution)
        {
            evolutionTransform.Find("OkButton")
                .GetComponent<UIButton>().SetEnabled(true);
            evolutionTransform.Find("OkButton/Label")
                .GetComponent<UILabel>().text = "OK";
        }
        else
        {
            evolutionTransform.Find("OkButton")
                .GetComponent<UIButton>().SetEnabled(false);
            evolutionTransform.Find("OkButton/Label")
                .GetComponent<UILabel>().text = "[8C8C8C]OK";
        }
    }

    protected override void PrepareAssetBundleCore()
    {
        // Queues bundles for the base unit's motion, its dressup parts, each preview unit's motion
        // and the evolution material item.
        ResourceService.Instance.WillFetch(this.baseUnit.CurrentMotionAssetBundlePath);
        this.baseUnit.EquippedDressupParts.ForEach(item =>
        {
            ResourceService.Instance.WillFetch(item.PartsAssetBundlePath);
        });

        foreach (var unit in this.evolutionUnitList)
        {
            ResourceService.Instance.WillFetch(unit.MotionAssetBundlePath);
        }
        ResourceService.Instance.WillFetch(AssetPath.GetItem(ItemType.EvolutionMaterial, -1));
    }

    private void PrepareCarousel()
    {
        var carouselItemPrefab = Resources.Load<GameObject>("Units/Prefabs/EvolutionCarouselItem");
        this.baseUnit.EvolutionMaps.ForEachWithIndex((evolutionMap, i) =>
        {
            // One item per evolution map, named by its index so that Find(index) and
            // int.Parse(name) can map back to the map.
            GameObject instance = NGUITools.AddChild(this.carouselGrid.gameObject, carouselItemPrefab);
            EvolutionCarouselItem row = instance.GetComponent<EvolutionCarouselItem>();
            var evolutionUnit = this.evolutionUnitList[i];

            instance.name = i.ToString();
            // Changing the awake count on an item can change SeedUnitCount, so the cost and OK
            // state are recomputed.
            row.onAwakeCountChange = (carouselItem) =>
            {
                this.PrepareFunctionFooter();
                this.PrepareOkEnable();
            }; 
            row.Prepare(this.baseUnit, evolutionUnit, evolutionMap);
        });
        this.carouselCenterOnChild.onCenter =
            new UICenterOnChild.OnCenterCallback(centeredObject =>
        {
            // A null centered object is ignored, leaving the current index unchanged.
            if (centeredObject == null)
            {
                return;
            }
            this.carouselItemIndex = int.Parse(centeredObject.name);
            this.PrepareArrow();
            this.PrepareFunctionFooter();
            this.PrepareOkEnable();
        });
        this.carouselGrid.Reposition();
        this.carouselScrollView.ResetPosition();

        this.flickCarousel.Prepare(this.carouselCenterOnChild);
        this.flickCarousel.onFlick = (direction) =>
        {
            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SwipeNormal);
        };

        // With a single target the scroll view is disabled, so the carousel cannot be dragged.
        var hasOtherItem = this.evolutionUnitList.Count > 1;
        this.carouselScrollView.enabled = hasOtherItem;
    }

    /// <summary>
    /// Each arrow and branch is shown only when a neighbor item exists. For example, at index 0 of
    /// 2 items only the right-hand ones show.
    /// </summary>
    private void PrepareArrow()
    {
        var i = this.carouselItemIndex;
        var nextItem = this.carouselGrid.transform.Find((i + 1).ToString());
        var prevItem = this.carouselGrid.transform.Find((i - 1).ToString());

        var hasNext = nextItem != null;
        var hasPrev = prevItem != null;

        this.arrowRightObject.SetActive(hasNext);
        this.arrowLeftObject.SetActive(hasPrev);
        this.branchRightObject.SetActive(hasNext);
        this.branchLeftObject.SetActive(hasPrev);
    }

    private void TeardownCarousel()
    {
        // Looks up each item by its index path, so every map must have had its item created by
        // PrepareCarousel.
        baseUnit.EvolutionMaps.ForEachWithIndex((evolutionMap, i) =>
        {
            var path = string.Format("UnitEvolution/Tween/Scroll View/Grid/{0}", i);
            EvolutionCarouselItem carouselItem = transform.Find(path)
                .GetComponent<EvolutionCarouselItem>();
            carouselItem.Teardown();
            Destroy(carouselItem.gameObject);
        }
       );
    }

    private void ExecuteEvolutionUnit()
    {
        // Nothing is sent until requester.Start() at the end.
        var requester = new Requester();
        var request = new EvolutionUnitRequest();
        var evolutionUnitId = (string)null;
        var evolutionMap = this.baseUnit.EvolutionMaps[this.carouselItemIndex];

        request.UnitId = this.baseUnit.Id;
        request.EvolutionUnitId = evolutionMap.EvolutionUnit.Id;
        // The awake count comes from the carousel item that is centered when OK is pressed.
        request.EvolutionAwakeCount = this.EvolutionCarouselItem.EvolutionAwakeCount;

        requester.Add(request).Done((res) =>
        {
            var response = (EvolutionUnitResponse)res;

            var evolutionUnit = Hero.Create(response.EvolutionUnit);
            evolutionUnitId = evolutionUnit.Id;
            var unitMap = UserService.Instance.UnitMap;

            // Evaluated before the removals below, which would change the ContainsKey result. It
            // is true when the returned unit has a new id that the player already owned.
            var hasEvolutionUnit = evolutionUnit.Id != this.baseUnit.Id && unitMap.ContainsKey(evolutionUnit.Id);

            // The base and new ids are removed before Add, so Add never meets a duplicate key.
            if (unitMap.ContainsKey(this.baseUnit.Id)) unitMap.Remove(this.baseUnit.Id);
            if (unitMap.ContainsKey(evolutionUnit.Id)) unitMap.Remove(evolutionUnit.Id);
            UserService.Instance.UnitMap.Add(evolutionUnit.Id, evolutionUnit as Unit);

            // A second unit may come back holding the leftover awakenings; it is stored the same
            // way.
            if (response.RemainAwakeUserUnit != null)
            {
                var remainAwakeUserUnit = Hero.Create(response.RemainAwakeUserUnit);
                if (unitMap.ContainsKey(remainAwakeUserUnit.Id)) unitMap.Remove(remainAwakeUserUnit.Id);
                UserService.Instance.UnitMap.Add(remainAwakeUserUnit.Id, remainAwakeUserUnit as Unit);
            }

            UserService.Instance.UpdateFromResponse(response.Updates);
            UserService.Instance.UpdateFromResponse(response.Parties);
            UserService.Instance.UpdateRegaliaFromResponse(response.UpdateRegalias);
            // Leader and helper are updated only when both are present.
            if (response.LeaderUnit != null && response.HelperUnit != null)
            {
                UserService.Instance.UpdateFromResponse(response.LeaderUnit, response.HelperUnit);
            }

            // Queues the bundles the animation and the new unit's dressup parts need, then fetches
            // them before the animation starts.
            ResourceService.Instance.WillFetch(MyPageManager.RARITY_ASSET_BUNDLE_PATH);
            evolutionUnit.EquippedDressupParts.ForEach(item =>
            {
                ResourceService.Instance.WillFetch(item.PartsAssetBundlePath);
            });

            ResourceService.Instance.Fetch().Done(() =>
            {
                this.PlayEvolutionAnimation(this.baseUnit, evolutionUnit)
                    .Done(
                        () => { })
                    .ToObservable()
                    .Subscribe(_ =>
                    {
                        // The animation already slid the parts out, so Teardown skips its own
                        // slide-out and only destroys the carousel.
                        disableSlideOut = true;
                        Teardown();

                        var unitCategoryPageAnchor = new Page.Anchor(0, 193, 0, -193);
                        var unitCategoryPageTransform = PreparePrefab(
                            "Units/Prefabs", "UnitCategory", manager.L2Object, unitCategoryPageAnchor
                        );
                        var unitCategoryPage = unitCategoryPageTransform.GetComponent<UnitCategoryPage>();

                        var unitListPageAnchor = new Page.Anchor(0, 193, 0, -193);
                        var unitListPageTransform = PreparePrefab(
                            "Units/Prefabs", "UnitList", manager.L2Object, unitListPageAnchor
                        );
                        var unitListPage = unitListPageTransform.GetComponent<UnitListPage>();

                        // Rebuilds the stack as category then list, so backing out of the new
                        // unit's detail page returns through them.
                        stack.Clear();
                        stack.Push(unitCategoryPage);
                        stack.Push(unitListPage);

                        var unitDetailPageAnchor = new Page.Anchor(0, 0, 0, 0);
                        var unitDetailPageTransform = PreparePrefab(
                            "Units/Prefabs", "UnitDetail", manager.L2Object, unitDetailPageAnchor
                        );
                        var unitDetailPage = unitDetailPageTransform.GetComponent<UnitDetailPage>();
                        unitDetailPage.Prepare(evolutionUnit.Id);

                        // The reward popup opens only after the awake popup's observable
                        // completes.
                        this.ShowAwakePopup(hasEvolutionUnit)
                            .Subscribe(__ =>
                            {
                                this.ShowRewardPopup(response.Rewards);
                            });
                    });
            });
        });
        requester.Start();
    }

    private IObservable<UniRx.Unit> ShowAwakePopup(bool hasEvolutionUnit)
    {
        // Emits one value and completes. Without hasEvolutionUnit this happens at once; otherwise
        // it happens when the message popup closes.
        return Observable.Create<UniRx.Unit>(observer =>
        {
            if (hasEvolutionUnit)
            {
                var message = "進化したユニットが覚醒しました。\n所持していた経験値を引き継ぎました。";
                Popup.Instance.Message(message)
                    .Done(() =>
                    {
                        observer.OnNext(UniRx.Unit.Default);
                        observer.OnCompleted();
                    });
            }
            else
            {
                observer.OnNext(UniRx.Unit.Default);
                observer.OnCompleted();
            }

            return null;
        });
    }

    private void ShowRewardPopup(System.Collections.Generic.List<API.PresentResponse> rewards)
    {
        // A blank list shows nothing. Each ExchangeableItem reward opens its own message popup,
        // and other item types are skipped.
        if (rewards.IsBlank())
        {
            return;
        }
        foreach (API.PresentResponse reward in rewards)
        {
            if (reward.ItemTypeId == (int)ItemType.ExchangeableItem)
            {
                var message = string.Format("進化させなかった分の覚醒数を{0}{1}枚に交換しプレゼントボックスに送りました。",
                    reward.Name, reward.Count);
                Popup.Instance.Message(message)
                    .Done(() => { });
            }
        }
    }

    /// <summary>
    /// Returns a deferred that resolves only after the animation plays and the player releases the
    /// mouse button or touch. Until then, the evolution UI, back button, headers and footer are
    /// hidden and the back key is locked.
    /// </summary>
    private Deferred PlayEvolutionAnimation(Unit baseUnit, Unit evolutionUnit)
    {
        var deferred = new Deferred();
        var animationTransform = transform.Find("Animation");
        var baseUnitObject = animationTransform.Find("BaseUnit").gameObject;
        var baseUnitMotion = UIActorService.Instance.Create(this.baseUnit, baseUnitObject);
        baseUnitMotion.Animation.MyPageIdle();
        var evolutionUnitObject = animationTransform.Find("EvolutionUnit").gameObject;
        var evolutionUnitMotion = UIActorService.Instance.Create(evolutionUnit, evolutionUnitObject);
        evolutionUnitMotion.Animation.MyPageIdle();

        var gachaRarityAnimation = new GachaRarityAnimation();
        gachaRarityAnimation.PrepareOnMyPage(animationTransform.gameObject, evolutionUnit.RarityId);
        var unitEvolutionAnimation = animationTransform
            .Find("UnitEvolutionAnimation/Animation").GetComponent<UnitEvolutionAnimation>();
        unitEvolutionAnimation.Prepare(baseUnitMotion, evolutionUnitMotion,
            gachaRarityAnimation, evolutionUnit.RarityId);

        animationTransform.gameObject.SetActive(true);
        this.SetActiveEvolutionUI(false);
        BackButtonObject.SetActive(false);
        this.HideBackButton();
        SingletonMonoBehaviour<BackKeyService>.Instance.Lock(BackKeyLayer.Default);

        this.UpdateHeader(HeaderPosition.Hidden);
        this.UpdateSubHeader(SubHeaderPosition.Hidden);
        this.UpdateFooter(FooterPosition.Hidden);

        SlideOutAll().Done(() =>
        {
            unitEvolutionAnimation.Play()
                .Done(() =>
                {
                    unitEvolutionAnimation.Stop();
                    // First() takes only the first release after the animation, so one tap unlocks
                    // the back key and resolves the deferred.
                    Observable.EveryUpdate().Where(_ => Input.GetMouseButtonUp(0)).First().Subscribe(_ =>
                    {
                        SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
                        BackButtonObject.SetActive(true);
                        SingletonMonoBehaviour<BackKeyService>.Instance.Unlock(BackKeyLayer.Default);
                        baseUnitMotion.gameObject.SetActive(false);
                        evolutionUnitMotion.gameObject.SetActive(false);
                        unitEvolutionAnimation.HideRarity();
                        deferred.Resolve();
                    });
                });
        });

        return deferred;
    }

    /// <summary>
    /// Toggles the carousel, arrows and branches together, regardless of whether neighbors exist.
    /// </summary>
    private void SetActiveEvolutionUI(bool isActive)
    {
        this.carouselScrollView.gameObject.SetActive(isActive);
        this.arrowRightObject.gameObject.SetActive(isActive);
        this.arrowLeftObject.gameObject.SetActive(isActive);
        this.branchRightObject.gameObject.SetActive(isActive);
        this.branchLeftObject.gameObject.SetActive(isActive);
    }
}
