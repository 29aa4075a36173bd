/*
 * Builds and runs the screen that strengthens one regalia by consuming other regalias and
 * composite-material items. Show loads the panel prefab, and Prepare stores a RegaliaCompositeInfo
 * that the status part, both material lists and the footer all read. PrepareOnce hooks the page
 * lifecycle streams in order: icon prefetch, then wiring of the footer, status and lists once
 * asset bundles are ready, then a reset of the selection. Each selection change recomputes cost
 * and exp in UpdateCompositeInfo. OK checks coin, asks for confirmation, sends the request and
 * plays the animation, which clears the selections and restores input at its end.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;

public class RegaliaCompositePage : ObservablePage
{

	[SerializeField] RegaliaCompositeStatusPart  statusPart;
	[SerializeField] RegaliaCompositeMultiSelectList regaliaList;
	[SerializeField] RegaliaCompositeMaterialList    materialList;
	[SerializeField] CompositeAnimationPart          animationPart;
	[SerializeField] TabList tabList;

	/// <summary>
	/// Holds the target regalia plus the cost and exp of the current selection, and is shared with
	/// the status part and both lists. It is replaced on each call to Prepare(Regalia).
	/// </summary>
	RegaliaCompositeInfo compositeInfo;

	public static RegaliaCompositePage Show(Regalia regalia)
	{
		var prefabOrigin = new Page.Anchor(0, 0, 0, 0);
		var prefab = Page.PreparePrefab(
			"Regalia/Prefabs",
			"RegaliaCompositePanel",
			Page.manager.L2Object,
			prefabOrigin,
			false);
		var page = prefab.GetComponent<RegaliaCompositePage>();

		page.Prepare(regalia);

		return page;	
	}

	public void Prepare(Regalia regalia)
	{
		// Assigned before the base Prepare so that the handlers registered in PrepareOnce find it
		// set.
		compositeInfo = new RegaliaCompositeInfo(regalia);
		Prepare();
	}

	protected override void PrepareOnce()
	{
		// ヘッダーを「レガリア強化」に設定する
		UseSubHeader("レガリア強化");

		// BGM
		UseBGM(PageBgm.MyPage);

		// Registers the slide-in parts for the status and list anchors, which SlideInAll animates
		// below.
		PreparePart();

		this.OnPrepareAsObservable().Subscribe(_ => {
			UseBackground("MyPage/UnitBG" );
			UseFunctionFooter(Page.FunctionFooterMode.Composition);
		});

		// Queues downloads for the empty icon, every owned regalia's icon and every
		// composite-material item's icon, so both lists can draw icons once bundles are prepared.
		this.OnWillFetchResourceAsObservable().Subscribe(_ => {
			var resourceService = ResourceService.Instance;

			resourceService.WillFetch(UnitAssetPath.EmptyIconPath);

			foreach(var regalia in UserService.Instance.RegaliaMap.Values) {
				resourceService.WillFetch(regalia.IconAssetBundlePath);
			}

			foreach(var item
			in UserService.Instance.ItemList.Where(item => item.ItemType == ItemType.RegaliaCompositeMaterial)) {
				resourceService.WillFetch(item.IconAssetBundlePath);
			}
		});


		// OnResetClick runs last because it calls UpdateCompositeInfo. That method reads both
		// lists and writes to the footer parts, all of which are set up just above.
		this.OnPrepareAssetBundleAsObservable().Subscribe(_ => {
			
			PrepareFunctionFooter();

			PrepareTargetItem();
			PrepareMaterialRegaliaList();
			PrepareMaterialItemList();

			OnResetClick();
		});

		this.OnTeardownAsObservable().Subscribe(_ => {
			TeardownItemList();
		});

		// The tutorial check is deferred until the slide-in completes.
		SlideInAll().Done(() => {
			IndividualTutorialData.CheckPrefsAndShowStill(
				IndividualTutorialData.HashKey.RegaliaTutorial2,
				TutorialMessageId.RegaliaTutorial2
			);
		});
	}

	private void PreparePart()
	{
		{
			var go = base.transform.FindGameObject("StatusAnchors/Tween");
			var part = Page.Part.MoveHorizontal(go, 1000, 0);
			AddPart(part, false);
		}

		{
			var go = base.transform.FindGameObject ("ListAnchors/Tween");
			var part = Page.Part.MoveHorizontal (go, 1000, 0);
			AddPart (part, false);
		}
	}

	private void PrepareTargetItem()
	{
		statusPart.Prepare(compositeInfo);
	}

	private void PrepareMaterialRegaliaList()
	{
		// Material candidates exclude the target regalia itself and any equipped regalia.
		regaliaList.ItemFilter = (item) => {
			return item.Id != compositeInfo.Regalia.Id && !item.IsEquip;
		};

		regaliaList.onClick = (row) => {
			UpdateCompositeInfo();
		};

		regaliaList.PrepareItemList();
	}

	private void PrepareMaterialItemList()
	{
		var items = UserService.Instance.ItemList.Where(item => {
			return item.ItemType == ItemType.RegaliaCompositeMaterial;
		}).OrderBy(item => item.Id).ToList();

		materialList.onChange = (itemRow) => {
			UpdateCompositeInfo();
		};

		materialList.Prepare(items);
	}
	private void TeardownItemList()
	{
		regaliaList.TeardownItemList();
		materialList.Teardown();
	}

	private void PrepareFunctionFooter()
	{
		var parts = Page.manager.FunctionFooter.Composite;
		// The footer parts are shared through Page.manager, so they are cleared before new click
		// handlers are attached. DisposeWhenTeardown ties those handlers to this page's lifetime.
		parts.Clear();

		parts.okButton.OnClickWithSoundAsObservable()
			.Subscribe(__ => {
			OnOkClick();
		})
			.DisposeWhenTeardown(this);

		parts.resetButton.OnClickWithSoundAsObservable()
			.Subscribe(__ => {
			OnResetClick();
		})
			.DisposeWhenTeardown(this);
	}

	/// <summary>
	/// Recomputes the totals from both lists, where each ComputeCostAndExp adds into its own ref
	/// pair. Example: selected regalias giving cost 300 and exp 120, plus items giving 200 and 80,
	/// set the info to 500 and 200. The totals are then pushed to the status part, both lists and
	/// the footer labels.
	/// </summary>
	private void UpdateCompositeInfo()
	{
		var regalia = compositeInfo.Regalia;

		var regaliaCost = 0;
		var regaliaExp  = 0;
		regaliaList.ComputeCostAndExp(regalia, ref regaliaCost, ref regaliaExp);

		var materialCost = 0;
		var materialExp  = 0;
		materialList.ComputeCostAndExp(regalia, ref materialCost, ref materialExp);
		var totalCost = regaliaCost + materialCost;
		var totalExp  = regaliaExp  + materialExp;
		compositeInfo.SetCostAndExp(totalCost, totalExp);

		statusPart.UpdateStatus();
		regaliaList.UpdateCompositeInfo(compositeInfo);
		materialList.UpdateCompositeInfo(compositeInfo);

		var parts = Page.manager.FunctionFooter.Composite;
		parts.costLabel.text = totalCost.NumberWithDelimiter();
		parts.expLabel.text = totalExp.NumberWithDelimiter();

		// OK is enabled only when the selection yields exp above zero; otherwise its label is
		// prefixed with an NGUI color tag.
		bool selected = totalExp > 0;
		string okLabel = selected ? "OK" : "[8C8C8C]OK";
		parts.okButton.GetComponent<UIButton>().SetEnabled(selected);
		parts.okButton.transform.Find("Label").GetComponent<UILabel>().text = okLabel;
	}

	/// <summary>
	/// True when at least one regalia is selected or the material list reports a selection.
	/// </summary>
	private bool CanComposite()
	{
		if(regaliaList.SelectedItemList.Count > 0) {
			return true;
		} else if(materialList.IsSelected()) {
			return true;
		}
		return false;
	}

	private void OnOkClick()
	{
		if(!CanComposite()) {
			return;
		}

		// Stops with a shortage message when the player's coin is below the total cost last
		// computed by UpdateCompositeInfo.
		if(SingletonMonoBehaviour<UserService>.Instance.Player.Coin < compositeInfo.TotalCost) {
			string message = "ゼルが足りません";

			Popup.Instance.Message(message);
			return;
		}

		var message2 = "選択した素材を使用して強化します\nよろしいですか？";
		Popup.Instance.Open(message2)
			.Done(() => {
				// CatchIgnore swallows request errors, so a failed request plays no animation and
				// leaves the selection as it was.
				RequestCompositeAsync().CatchIgnore()
					.Subscribe(_ => {
						PlayCompositeAnimation();
					})
						.AddTo(this);		
			});

		return;
	}

	private void OnResetClick()
	{
		compositeInfo.Reset();

		regaliaList.ResetSelection();
		materialList.ResetSelection();

		UpdateCompositeInfo();
	}

	private IObservable<UniRx.Unit> RequestCompositeAsync()
	{
		// Wraps the API call in a cold observable: nothing is sent until it is subscribed, and the
		// inner subscription is returned so that disposing the outer one also disposes it.
		return Observable.Create<UniRx.Unit>(observer => {
			var request = new API.RegaliaCompositeRequest();

			request.RegaliaId = compositeInfo.Regalia.Id;
			// Material regalia ids and item hashes are boxed into object lists, and only items
			// with a count above zero are sent.
			request.MaterialRegaliaIds = regaliaList.SelectedItemList.Select(row => (object)row.target.Id).ToList();
			request.MaterialItems =
				materialList.ItemList
				.Where(item => item.Count > 0)
				.Select(item => (object)item.ToHash()).ToList();

			return API.Requester.StartWithAsObservable<API.RegaliaCompositeResponse>(request).Subscribe(response => {
				// User data is updated from the response before the observer is notified, so the
				// animation starts after the stored regalias have changed.
				UserService.Instance.UpdateFromResponse(response.Updates);
				UserService.Instance.UpdateRegaliaFromResponse(response.UpdateRegalias);
				UserService.Instance.RemoveRegalias(response.RemoveRegaliaIds);

				observer.OnNext(UniRx.Unit.Default);
				observer.OnCompleted();
			}, e => {
				observer.OnError(e);
			});
		});
	}

	/// <summary>
	/// Clears the selections and locks the UI, then chains three steps. First comes the composite
	/// effect. Next the slider animation pauses at each level-up to play the level-up effect, and
	/// resolving the deferred lets it continue. Last, a completion callback restores the footer,
	/// the back button and the other buttons, then redraws.
	/// </summary>
	private void PlayCompositeAnimation()
	{
		compositeInfo.Reset();
		regaliaList.Cleanup();
		regaliaList.ResetSelection();
		regaliaList.Reposition();
		materialList.Cleanup();
		materialList.ResetSelection();
		materialList.Reposition();

		statusPart.BeginCompositeAnimation();

		Page.manager.DisableAllButtons();
		Page.FunctionFooterObject.SetActive(false);
		Page.BackButtonObject.SetActive(false);

		animationPart
			.PlayCompositeAnimation(CompositeSuccessType.None)
			.Done(() => {
			statusPart.PlayCompositeSliderAnimaiton(deferred => {
				animationPart.PlayLevelUpAnimation().Done(() => {
					statusPart.UpdateStatus();
					deferred.Resolve();
				});
			}, () => {
				animationPart.Stop();

				Page.FunctionFooterObject.SetActive(true);
				Page.BackButtonObject.SetActive(true);
				Page.manager.EnableAllButtons();

				statusPart.overlayObject.SetActive(false);

				// ResetBase comes before EndCompositeAnimation, because that method refreshes the
				// static display from info.BaseRegalia.
				compositeInfo.ResetBase();

				statusPart.EndCompositeAnimation();
				UpdateCompositeInfo();
			});
		});
	}
}
