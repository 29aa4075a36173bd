/*
 * Hosts the dress-up screen. Prepare(unitId) works on a clone of the user's unit. PrepareOnce
 * binds the preview and select panels, registers them with AddPart and subscribes to the page
 * lifecycle. On prepare it builds a fresh DressUpModel, on resource fetch it queues the asset
 * bundles for the unit and every enabled item, and once bundles are ready it fills both panels.
 * Leaving with unsaved edits asks for confirmation first.
 */
using System;
using UniRx;
using UnityEngine;

    public class UnitDressUpPage : ObservablePage
    {
        public Unit Unit { get; private set; }
        public DressUpModel DressUpModel { get; private set; }
        public DressUpPreview DressUpPreview { get; private set; }
        public DressUpSelect DressUpSelect { get; private set; }

        public void Prepare(string unitId)
        {
            var sourceUnit = UserService.Instance.UnitMap[unitId];
            // The page edits the result of Clone rather than the map entry, then calls the
            // parameterless Prepare.
            Unit = sourceUnit.Clone();
            Prepare();
        }

        protected override void PrepareOnce()
        {
            UseBGM(PageBgm.MyPage);
            HideSubFooter();

            // PrepareCache must come before the back button wiring below, which reads
            // DressUpSelect.backButton.
            PrepareCache();
            PreparePart();

            this.OnPrepareAsObservable()
                .Subscribe(_ =>
                {
                    UseBackground("MyPage/ChangeOfClothesBG");

                    // A new model on each preparation discards edits from an earlier visit.
                    PrepareDressUpModel();
                });

            this.OnWillFetchResourceAsObservable()
                .Subscribe(_ =>
                {
                    WillFetchResource();
                });

            this.OnPrepareAssetBundleAsObservable()
                .Subscribe(_ =>
                {
                    // PrepareView reads DressUpModel, so it relies on the prepare handler above
                    // having built it.
                    PrepareView();
                });

        this.OnTeardownRequestAsObservable()
                .Subscribe(observer =>
                {
                    // With unsaved edits, the teardown observer is signalled only after the user
                    // confirms; declining leaves it unsignalled.
                    if (DressUpModel.IsEditted)
                    {
                        var message = "変更内容が保存されていませんが\nページを移動しますか？";
                    Popup.Instance.Confirm(message)
                            .Done(() => {
                                observer.OnNext(UniRx.Unit.Default);
                                observer.OnCompleted();
                            });
                    }
                    else
                    {
                        observer.OnNext(UniRx.Unit.Default);
                        observer.OnCompleted();
                    }
                });

        DressUpSelect.backButton.SetOnClick(() =>
            {
                Page.manager.OnBackTap();
            });
        }
        #region Prepare

        private void PrepareDressUpModel()
        {
            DressUpModel = new DressUpModel();
            DressUpModel.Prepare(Unit);
        }

        private void PrepareCache()
        {
            var changeOfClotheTransform = this.transform.Find("ChangeOfClothes");

            DressUpPreview = changeOfClotheTransform.Find("Character").GetComponent<DressUpPreview>();
            DressUpSelect = changeOfClotheTransform.Find("Select").GetComponent<DressUpSelect>();

            DressUpPreview.PrepareCache();
            DressUpSelect.PrepareCache();
        }

        private void PreparePart()
        {
            var changeOfClotheTransform = transform.Find("ChangeOfClothes");

            var previewPart = changeOfClotheTransform.Find("Character").gameObject;
            // Each part gets two points in ChangeOfClothes local space converted to world space: x
            // 1000 and x 0 for the preview, y -900 and y -289 for the select panel.
            AddPart(previewPart,
                changeOfClotheTransform.TransformPoint(new Vector3(1000f, 203f)),
                changeOfClotheTransform.TransformPoint(new Vector3(0f, 203f)));

            var selectPart = changeOfClotheTransform.Find("Select").gameObject;
            AddPart(selectPart,
                changeOfClotheTransform.TransformPoint(new Vector3(0f, -900)),
                changeOfClotheTransform.TransformPoint(new Vector3(0f, -289f)));
        }

        private void PrepareView()
        {
            // DressUpController.Initialize runs before either panel fills its view.
            DressUpController.Initialize();

            DressUpPreview.PrepareView();
            DressUpSelect.PrepareView();
        }
        private void WillFetchResource()
        {
            // Queues the unit's motion bundle and, for each enabled item, its item bundle and its
            // parts bundle.
            ResourceService.Instance.WillFetch(Unit.MotionAssetBundlePath);

            var items = DressupItem.Enables;
            foreach (var item in items)
            {
                Item.WillFetchAssetBundle(item.ItemType, item.Id, item.Params);
                ResourceService.Instance.WillFetch(item.PartsAssetBundlePath);

                // 同シリーズのスキン
                if (item.IsSkin && Unit.Master.SeriesId == item.TargetUnitSeriesId)
                {
                    // A skin motion bundle is queued only when the item's target series matches
                    // the unit master's series, with the item's MotionIndex choosing the bundle.
                    ResourceService.Instance.WillFetch(Unit.SkinMotionAssetBundlePath(item.MotionIndex));
                }
            }
        }
        #endregion

        public void OnMedalButtonTap()
        {
            Page.GoToNextPage<ItemTradesPage>("Scout/Prefabs", "NewMedalPanel", Page.manager.L2Object, new Page.Anchor(0,0,0,0), false)
                .Subscribe(page =>
                {
                    // The preview actor and the carousels are torn down once the subscription
                    // delivers the trade page.
                    DressUpPreview.TeardownMotion();
                    DressUpSelect.TeardownView();
                    page.Prepare(ItemTradesPage.MEDAL_PAGE_ID, 3); // Prepareが自動で呼ばれないため
                });
        }
    }
