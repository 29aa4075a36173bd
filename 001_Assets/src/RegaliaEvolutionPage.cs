using System;
using System.Linq;
using UnityEngine;
using UniRx;

/// <summary>
/// レガリア進化ページ
/// 進化前後のレガリアと素材を出し、素材がそろえば進化して演出を出す
/// </summary>
public class RegaliaEvolutionPage : ObservablePage
{
	[SerializeField] RegaliaIconPart iconPart;
	[SerializeField] UILabel titleLabel;
	[SerializeField] RegaliaMainEffectPart mainEffectPart;
	[SerializeField] RegaliaIconPart evolvedIconPart;
	[SerializeField] UILabel evolvedTitleLabel;
	[SerializeField] RegaliaEvolutionMaterialList materialList;
	[SerializeField] RegaliaEvolutionAnimation evolutionAnimation;

	Regalia regalia;

	public static RegaliaEvolutionPage Show(Regalia regalia)
	{
		var prefab = Page.PreparePrefab(
			"Regalia/Prefabs",
			"RegaliaEvolutionPanel",
			Page.manager.L2Object,
			new Page.Anchor(0, 0, 0, 0),
			false);
		var page = prefab.GetComponent<RegaliaEvolutionPage>();
		page.Prepare(regalia);
		return page;
	}

	public void Prepare(Regalia regalia)
	{
		this.regalia = regalia;
		Prepare();
	}

	protected override void PrepareOnce()
	{
		UseSubHeader("レガリア進化");
		UseBGM(PageBgm.MyPage);

		PreparePart();

		this.OnPrepareAsObservable().Subscribe(_ => {
			UseBackground("MyPage/UnitBG");
			UseFunctionFooter(Page.FunctionFooterMode.Evolution);
		});

		this.OnWillFetchResourceAsObservable().Subscribe(_ => {
			var resourceService = ResourceService.Instance;
			resourceService.WillFetch(regalia.IconAssetBundlePath);
			foreach (var item in regalia.Master.EvolutionMap.RequiredItems) {
				resourceService.WillFetch(item.SpritePath.AssetPath.ToLower());
			}
			foreach (var other in UserService.Instance.RegaliaMap.Values) {
				resourceService.WillFetch(other.IconAssetBundlePath);
			}
		});

		this.OnPrepareAssetBundleAsObservable().Subscribe(_ => {
			PrepareStatus();
			materialList.Prepare(regalia);
			PrepareFunctionFooter();
		});

		this.OnTeardownAsObservable().Subscribe(_ => {
			materialList.Teardown();
			evolutionAnimation.Teardown();
		});
	}

	void PreparePart()
	{
		{
			var go = transform.FindGameObject("StatusAnchors/Tween");
			AddPart(Page.Part.MoveHorizontal(go, 1000, 0), false);
		}
		{
			var go = transform.FindGameObject("ListAnchors/Tween");
			AddPart(Page.Part.MoveHorizontal(go, 1000, 0), false);
		}
	}

	void PrepareStatus()
	{
		iconPart.Prepare(regalia);
		titleLabel.text = regalia.TitleLabel(true);
		mainEffectPart.Prepare(regalia);

		var evolved = regalia.Master.EvolutionRegalia;
		evolvedIconPart.gameObject.SetActive(evolved != null);
		if (evolved != null) {
			evolvedIconPart.PrepareSimple(evolved, regalia.QualityId);
			evolvedTitleLabel.text = evolved.TitleLabel(regalia.QualityId);
		} else {
			evolvedTitleLabel.text = string.Empty;
		}
	}

	void PrepareFunctionFooter()
	{
		var parts = Page.manager.FunctionFooter.Evolution;
		parts.Clear();
		parts.costLabel.text = regalia.EvolutionCost.NumberWithDelimiter();
		parts.okButton.OnClickWithSoundAsObservable()
			.Subscribe(__ => OnOkClick())
			.DisposeWhenTeardown(this);
	}

	void OnOkClick()
	{
		if (!regalia.CanEvolution) {
			Popup.Instance.Message("このレガリアは進化できません");
			return;
		}
		if (!materialList.IsValid) {
			Popup.Instance.Message("進化素材が足りません");
			return;
		}
		if (UserService.Instance.Player.Coin < regalia.EvolutionCost) {
			Popup.Instance.Message("ゼルが足りません");
			return;
		}

		Popup.Instance.Open("選択した素材を使用して進化します\nよろしいですか？")
			.Done(() => {
				RequestEvolutionAsync().CatchIgnore()
					.Subscribe(evolved => PlayEvolutionAnimation(evolved))
					.AddTo(this);
			});
	}

	IObservable<Regalia> RequestEvolutionAsync()
	{
		return Observable.Create<Regalia>(observer => {
			var request = new API.RegaliaEvolutionRequest();
			request.RegaliaId = regalia.Id;
			request.MaterialRegaliaIds = materialList.ItemList
				.Where(row => row.SelectRegalia != null)
				.Select(row => (object)row.SelectRegalia.Id)
				.ToList();

			return API.Requester.StartWithAsObservable<API.RegaliaEvolutionResponse>(request).Subscribe(response => {
				UserService.Instance.UpdateFromResponse(response.Updates);
				UserService.Instance.UpdateRegaliaFromResponse(response.UpdateRegalias);
				UserService.Instance.RemoveRegalias(response.RemoveRegaliaIds);

				var evolvedId = response.UpdateRegalias.Count > 0 ? response.UpdateRegalias[0].Id : regalia.Id;
				Regalia evolved;
				if (!UserService.Instance.RegaliaMap.TryGetValue(evolvedId, out evolved)) {
					evolved = regalia;
				}
				observer.OnNext(evolved);
				observer.OnCompleted();
			}, e => {
				observer.OnError(e);
			});
		});
	}

	void PlayEvolutionAnimation(Regalia evolved)
	{
		var baseRegalia = new Regalia(regalia);
		regalia = evolved;

		Page.manager.DisableAllButtons();
		Page.FunctionFooterObject.SetActive(false);
		Page.BackButtonObject.SetActive(false);

		evolutionAnimation.Prepare(baseRegalia, evolved);
		evolutionAnimation.Play().Done(() => {
			Page.FunctionFooterObject.SetActive(true);
			Page.BackButtonObject.SetActive(true);
			Page.manager.EnableAllButtons();

			materialList.Teardown();
			PrepareStatus();
			materialList.Prepare(regalia);
			Page.manager.FunctionFooter.Evolution.costLabel.text = regalia.EvolutionCost.NumberWithDelimiter();
		});
	}
}
