/*
 * Builds and drives a unit detail screen: it fills labels, sprites, tabs, ability and regalia
 * lists from one Unit, slides the page parts in, and lets the user flick to neighbouring units,
 * toggle favourites, play a story or equip regalia. Prepare is the entry point. Once the asset
 * bundle load finishes, it caches child transforms, registers slide parts, writes content and
 * wires the UI, in that order, because each later step reads fields the cache step sets. Album
 * entry points first make sure the unit's master data is in UserService, fetching it when absent,
 * then build a level-1 Unit from it before calling Prepare. Teardown resets lists and input, and
 * the ready-to-teardown observable may save a pending partner change before the page is left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniLinq;
using Promises;
using API;

/// <summary>
/// Base page for unit details; the protected Prepare overload and PrepareFlickUnitList are how a
/// derived page passes in the unit, the mode and the list used for flicking.
/// </summary>
public class UnitDetailPageBase : ChangeablePage
{
	/// <summary>
	/// Mode that decides which controls appear. Normal shows the composition and evolution buttons
	/// and allows regalia edits. Album hides the status block and awake badge but can show a story.
	/// AlbumWithoutStory keeps the status block but shows a story only for the player's own unit.
	/// Both album modes hide the favourite button and disable regalia.
	/// </summary>
	protected enum DetailType
	{
		Normal,
		LongTap,
		Album,
		AlbumWithoutStory
	}

	public class PartnerChangeType
	{
		public ChangeablePage.PartnerChange.Type type;
	}

	// 本番では認可申請が出るまでパーティ能力を表示しないようにする
	private static readonly bool ENABLE_PARTNER = false;

	protected Unit unit;
	protected DetailType detailType;
	/// <summary>
	/// Lets regalia slots stay clickable outside Normal mode; within this class it is only read, in
	/// PrepareUI.
	/// </summary>
	protected bool isEditable;
	
	// Illust & Motion

	protected UIGrid characterGrid;
	protected UICenterOnChild characterCenterOnChild;
	protected UnitIllustView illustView;
	protected UnitMotionView motionView;

	// Anchors

	protected Transform detailTopTransform;
	protected Transform detailBottomTransform;
	protected Transform characterNameTransform;

	protected GameObject topAnchorObject;
	protected GameObject bottomAnchorObject;

	// Details

	protected GameObject awakeObject;
	protected UILabel awakeLabel;
	protected List<UI2DSprite> abilitySpriteList;

	// Partner

	protected GameObject partnerContainerObject;
	protected List<PartnerIcon> partnerIconList;

	// Motion

	protected Dictionary<int, string> motionIndexNameMap = new Dictionary<int, string> {
		{0, "idle"},
		{1, "attack"},
		{2, "victory"}
	};
	protected UIActor unitMotion;
	/// <summary>
	/// Position in motionIndexNameMap; OnMotionClick advances it before reading, so the first click
	/// from 0 plays attack.
	/// </summary>
	protected int motionIndex;

	// Status & Partner

	protected UISprite favoriteSprite;
	protected UIScrollView statusSrollView;
	protected UIGrid statusGrid;
	protected UICenterOnChild statusCenterOnChild;
	protected GameObject rightArrowObject;
	protected GameObject leftArrowObject;
	protected GameObject indicatorObject;
	protected UIScrollView abilitySrollView;
	protected UIGrid abilityGrid;
	protected GameObject abilityObject;
	protected UIScrollView regaliaScrollView;
	protected UIGrid regaliaGrid;
	protected GameObject regaliaObject;
	protected RegaliaBasicList regaliaList;
	protected RegaliaSelectParts regaliaSelect;

	protected UIButton illustButton;
	protected UIListArrow illustArrow;
	protected UIButton vacancyAreaButton;

	/// <summary>
	/// Units reachable by flicking the vacancy area; while it is null, NextDetail and
	/// PreviousDetail return at once, and Teardown sets it back to null.
	/// </summary>
	protected List<Unit> unitList;

	protected bool IsNormalType
	{
		get { return (detailType == DetailType.Normal); }
	}

	protected bool IsLongTapType
	{
		get { return (detailType == DetailType.LongTap); }
	}

	protected bool IsAlbumType
	{
		get { return (detailType == DetailType.Album); }
	}

	protected bool IsAlbumWithoutStoryType
	{
		get { return (detailType == DetailType.AlbumWithoutStory); }
	}

	/// <summary>
	/// Sets unit and mode before the shared Prepare, since PrepareAssetBundleCore and every content
	/// step read these two fields.
	/// </summary>
	protected void Prepare(Unit unit, DetailType detailType)
	{
		this.unit = unit;
		this.detailType = detailType;
		Prepare();
	}

	// 次/前で Unit を切替られるリストを更新する
	protected void PrepareFlickUnitList(List<Unit> unitList)
	{
		this.unitList = unitList;
	}

	/// <summary>
	/// WasteEnergy here is paired with RestituteEnergy after the slide-in, so the two calls bracket
	/// the whole asynchronous setup.
	/// </summary>
	public override void Prepare()
	{
		PerformanceService.Instance.WasteEnergy(this);

		PrepareAssetBundle().Done(() => {

			// PrepareCache must run first: PreparePart, PrepareContents and PrepareUI all use the
			// transforms and components it stores.
			PrepareCache();
			PreparePart();
			PrepareContents();
			PrepareUI();

			Prepared();

			// The remaining steps run one frame after Prepared rather than in the same callback.
			Observable.TimerFrame(1)
				.Subscribe(_ => {

					Enable();

					// Element Reposition 必要タイミング
					abilityObject.SetActive(true);
					// Together with the activation just above and the deactivation after
					// ResetPosition, this computes the ability grid's layout while its tab content
					// stays hidden.
					abilityGrid.Reposition();
					abilitySrollView.ResetPosition();
					abilityObject.SetActive(false);

					UseHeader(HeaderPosition.Hidden);
					UseFooter(FooterPosition.Hidden);
					UseBackground("MyPage/UnitBG");

					SlideInAll().Done(() => {

						// The vacancy area opens the full illustration and takes flicks, and it
						// accepts input only from here on; Teardown and OnLoupeClick disable it
						// again.
						vacancyAreaButton.isEnabled = true;
						PerformanceService.Instance.RestituteEnergy(this);
					});
				});
		});
	}
	/// <summary>
	/// Album entry with a flick list; the list is stored only once master data is ready, inside
	/// PrepareAlbumParameter.
	/// </summary>
	public void PrepareAlbum(Unit unit, List<Unit> flickUnitList)
	{
		PrepareAlbumCore(unit, DetailType.Album, flickUnitList);
	}

	/// <summary>
	/// Album entry that passes no flick list, so PrepareFlickUnitList is not called.
	/// </summary>
	public void PrepareAlbumWithoutUnitStory(Unit unit)
	{
		PrepareAlbumCore(unit, DetailType.AlbumWithoutStory);
	}

	/// <summary>
	/// Both branches end in PrepareAlbumParameter; when the API call is needed, nothing is prepared
	/// until the response arrives.
	/// </summary>
	private void PrepareAlbumCore(Unit unit, DetailType detailType, List<Unit> flickUnitList = null)
	{
		// 取得済みかどうかわからない元マスタをそのマスタ情報で更新する
		if (UserService.Instance.UnitMasterMap.ContainsKey(unit.MasterId))
		{
			// データが存在する場合は、UnitMaster の更新をスキップ
			this.PrepareAlbumParameter(unit.MasterId, detailType, flickUnitList);
		}
		else
		{
			// UnitMaster のデータは存在しない場合はAPI通信
			FetchAlbumDetailRequest request = new FetchAlbumDetailRequest();
			request.ContentType = 1;
			request.MasterId = unit.MasterId;

			Requester
			.StartWith(request)
			.Done((API.Response res) => {
				// The cast relies on the requester answering this request with a
				// FetchAlbumDetailResponse.
				FetchAlbumDetailResponse response = (FetchAlbumDetailResponse)res;

				// 更新
				UserService.Instance.UpdateUnitMasterData(response.UnitMasterData);

				// 新データで更新する
				this.PrepareAlbumParameter(unit.MasterId, detailType, flickUnitList);
				return ;
			});
		}
	}

	// 新Unit用のパラメータを用意する
	private void PrepareAlbumParameter(int masterId, DetailType detailType, List<Unit> flickUnitList = null)
	{
		// PrepareAlbumCore reaches here only after the map already held the entry or after
		// UpdateUnitMasterData has run, so the indexer has a key to find.
		UnitMasterData masterData = UserService.Instance.UnitMasterMap[masterId];
		// Builds a preview unit at level 1 and skill level 1 with no partners, copying the
		// master's base HP, attack and speed; for example, a master with BaseHp 1200 gives maxHp
		// 1200.
		Unit.Parameter unitParameter = new Unit.Parameter ();
		unitParameter.masterId = masterData.Id;
		unitParameter.master = masterData;
		unitParameter.maxHp = unitParameter.master.BaseHp;
		unitParameter.attack = unitParameter.master.BaseAtk;
		unitParameter.speed = unitParameter.master.Speed;
		unitParameter.level = 1;
		unitParameter.jobType = (JobType)unitParameter.master.TypeId;
		unitParameter.attribute = unitParameter.master.Attribute;
		unitParameter.partnerIds = new List<string>();
		unitParameter.skillLevel = 1;
		unitParameter.skill = unitParameter.master.ActiveSkillResponse;
		unitParameter.abilities = unitParameter.master.AbilityResponseList.ConvertAll(r => new UnitAbility(r));

		// A null list keeps the current unitList, so flicking between album units keeps the
		// original list, because ChangeDetailUnit passes none.
		if (flickUnitList != null)
		{
			this.PrepareFlickUnitList(flickUnitList);
		}

		// The id is the master id as a string; in Album mode NextDetail and PreviousDetail match
		// on this id, because the preview unit is a new object and not the list's instance.
		Unit unit = new Unit (masterData.Id.ToString(), UnitType.Hero, unitParameter);
		this.Prepare(unit, detailType);
	}

	/// <summary>
	/// Lists and input are cleared before the bundle check, so they are reset even when loading
	/// never finished; in that case the page is disabled at once with no slide-out.
	/// </summary>
	public override void Teardown()
	{
		TeardownAbilityList();
		TeardownRegaliaList();
		unitList = null;
		vacancyAreaButton.isEnabled = false;

		if (!IsAssetBundleLoaded)
		{
			ForceTeardownAssetBundle();
			Disable();
			return;
		}

		// The views are torn down before the slide-out starts, and Disable waits until SlideOutAll
		// is done.
		illustView.Teardown();
		motionView.Teardown();

		SlideOutAll().Done(() => {

			Disable();
		});
	}

	/// <summary>
	/// Emits once when the page may be left. The pressed button name is read when this method is
	/// called, not on subscription, and when no UIButton is current it counts as the back button.
	/// </summary>
	public override IObservable<UniRx.Unit> OnReadyTeardownAsObservable()
	{
		IObservable<UniRx.Unit> completed = Observable.Create<UniRx.Unit>(requestObserver => {
      
			requestObserver.OnNext(UniRx.Unit.Default);
			return Disposable.Empty;
		});

		var buttonName = "BackButton";
		if (UIButton.current != null)
		{
			buttonName = UIButton.current.name;
		}

		// A pending partner change is saved only when leaving by back, composition or evolution;
		// any other button passes straight through and the change stays pending.
		IObservable<UniRx.Unit> savePartnerChange = Observable.Create<UniRx.Unit>(requestObserver => {

			if (partnerChange.isChanged == true) {

				bool isChanged = false;
				switch (buttonName) {
				case "BackButton":
				case "Composition":
				case "Evolution":
					isChanged = true;
					break;
				}

				// 別のタブに切替わる時にAPIを叩く
				if (isChanged == true) {
					// Returning the save subscription skips the OnNext below, so the value arrives
					// only after the save succeeds, and an error is pushed instead if it fails.
					return ExecuteSavePartner().Subscribe(__ => {
						
						// 元に戻す
						partnerChange = new PartnerChange();
						requestObserver.OnNext(UniRx.Unit.Default);
					}, e => {
						requestObserver.OnError (e);
					});
				}
			}

			requestObserver.OnNext(UniRx.Unit.Default);
			return Disposable.Empty;
		});

		// completed fires immediately and is chained into savePartnerChange; First takes the
		// single value, and Publish().RefCount() shares one run of the save among concurrent
		// subscribers.
		return
			completed
			.SelectMany(_ => savePartnerChange)
			.First()
			.Publish()
			.RefCount();
	}
	
	// キャッシュ
	
	protected void PrepareCache()
	{
		// Each path must match the prefab hierarchy, because Find returns null for a missing child
		// and the GetComponent or gameObject access that follows would throw.
		characterGrid = transform.Find("CharacterAnchors/Scroll View/Grid").GetComponent<UIGrid>();
		characterCenterOnChild = transform.Find("CharacterAnchors/Scroll View/Grid").GetComponent<UICenterOnChild>();
		// Grid child 1 holds the illustration view and child 2 the motion view.
		illustView = this.transform.FindComponent<UnitIllustView>("CharacterAnchors/Scroll View/Grid/1");
		motionView = this.transform.FindComponent<UnitMotionView>("CharacterAnchors/Scroll View/Grid/2");

		detailTopTransform = transform.Find("DetailTopAnchors/DetailTopTween");
		detailBottomTransform = transform.Find("DetailBottomAnchors/DetailBottomTween");

		topAnchorObject = transform.Find("DetailTopAnchors").gameObject;
		bottomAnchorObject = transform.Find("DetailBottomAnchors").gameObject;

		characterNameTransform = detailTopTransform.Find("CharacterName");
		
		Transform awakeTransform = characterNameTransform.Find("Awake");
		awakeObject = awakeTransform.gameObject;
		awakeLabel = awakeTransform.Find("Label").GetComponent<UILabel>();
		
		favoriteSprite = detailTopTransform.Find("FavoriteAnchors/Favorite/Background").GetComponent<UISprite>();

		abilitySpriteList = new List<UI2DSprite>();
		// Expects children Ability/0 up to Ability/(MAX_ABILITY-1) under the name transform, one
		// sprite slot per possible ability.
		for (int i = 0; i < Unit.MAX_ABILITY; i++)
		{
			string path = string.Format("Ability/{0}", i);
			UI2DSprite abilitySprite = characterNameTransform.Find(path).GetComponent<UI2DSprite>();
			abilitySpriteList.Add(abilitySprite);
		}

		partnerContainerObject = detailBottomTransform.Find("Partner").gameObject;
		partnerIconList = new List<PartnerIcon>();
		// Three partner slots, Partner/0 to Partner/2; PrepareContents fills the slots the unit
		// has and passes null for the rest.
		for (int i = 0; i < 3; i++)
		{
			string path = string.Format("Partner/{0}", i);
			PartnerIcon partnerIcon = detailBottomTransform.Find(path).GetComponent<PartnerIcon>();
			partnerIconList.Add(partnerIcon);
		}

		// Status & Partner

		Transform statusTransform = detailBottomTransform.Find("Status");
		Transform partnerTransform = detailBottomTransform.Find("Partner");

		statusSrollView = statusTransform.Find("Scroll View").GetComponent<UIScrollView>();
		statusGrid = statusTransform.Find("Scroll View/Grid").GetComponent<UIGrid>();
		statusCenterOnChild = statusTransform.Find("Scroll View/Grid").GetComponent<UICenterOnChild>();
		
		// The arrows and indicators sit under Partner, so they are hidden together with that
		// panel, which PrepareUI hides while ENABLE_PARTNER is false.
		rightArrowObject = partnerTransform.Find("Arrow/ArrowR").gameObject;
		leftArrowObject = partnerTransform.Find("Arrow/ArrowL").gameObject;
		indicatorObject = partnerTransform.Find("Indicators").gameObject;

		regaliaSelect = detailBottomTransform.FindComponent<RegaliaSelectParts>("Regalia");

		// abilityObject caches the footer's ability tab content; PrepareContents declares a local
		// of the same name for the icon row under the character name.
		Transform abilityTransformRef = detailBottomTransform.Find("FooterStatus/Content/Ability");
		abilityObject = abilityTransformRef.gameObject;
		abilitySrollView = abilityTransformRef.Find("Scroll View").GetComponent<UIScrollView>();
		abilityGrid = abilityTransformRef.Find("Scroll View/Grid").GetComponent<UIGrid>();

		Transform regaliaTransformRef = detailBottomTransform.Find("FooterStatus/Content/Other/Regalia");
		regaliaList = regaliaTransformRef.GetComponent<RegaliaBasicList>();
		regaliaObject = regaliaTransformRef.gameObject;
		regaliaScrollView = regaliaTransformRef.FindComponent<UIScrollView>("Scroll View");
		regaliaGrid = regaliaTransformRef.FindComponent<UIGrid>("Scroll View/Grid");

		illustArrow = transform.FindComponent<UIListArrow>("CharacterAnchors/ListArrow");
		vacancyAreaButton = transform.Find("VacancyArea/Button").GetComponent<UIButton>();
	}
	
	protected void PrepareContents()
	{
		// Reads only from unit and the cached fields, so PrepareCache must have run; the motion
		// view stays inactive here.
		illustView.Prepare(unit);
		motionView.gameObject.SetActive(false);
		
		// CharacterNameAnchorStorage
		
		UILabel label = characterNameTransform.Find("CharacterName").GetComponent<UILabel>();
		label.text = unit.Name;
		
		UISprite attributeSprite = characterNameTransform.Find("Attribute").GetComponent<UISprite>();
		attributeSprite.spriteName = unit.Attr.SpriteName;
		
		Transform rareTransform = characterNameTransform.Find("Rare");
		// Stars 1 to 6 are shown up to the rarity; for example, RarityId 4 shows stars 1 to 4 and
		// hides 5 and 6.
		for (int i = 1; i <= 6; i++)
		{
			Transform starTransform = rareTransform.Find(i.ToString());
			bool isActive = (i <= unit.RarityId);
			starTransform.gameObject.SetActive(isActive);
		}
		
		UISprite unitTypeIcon = characterNameTransform.Find("UnitType/Icon").GetComponent<UISprite>();
		UILabel unitTypeLabel = characterNameTransform.Find("UnitType/Label").GetComponent<UILabel>();
		unitTypeIcon.spriteName = unit.JobTypeSpriteName;
		unitTypeLabel.text = unit.JobTypeName;
		
		UISprite realmIcon = characterNameTransform.Find("Realm/Icon").GetComponent<UISprite>();
		UILabel realmLabel = characterNameTransform.Find("Realm/Label").GetComponent<UILabel>();
		realmIcon.spriteName = unit.RealmSpriteName;
		realmLabel.text = unit.RealmName;
		
		// Album mode hides the awake badge; other modes show it only for an awakened unit, with
		// the count as its text.
		if (!IsAlbumType)
		{
			awakeObject.SetActive(unit.IsAwake);
			awakeLabel.text = unit.AwakeCount.ToString();
		}
		else
		{
			awakeObject.SetActive(false);
		}
		
		// Icon slots beyond the unit's ability count are hidden; for example, a unit with 2
		// abilities shows slots 0 and 1 only.
		abilitySpriteList.ForEachWithIndex((UI2DSprite abilitySprite, int i) => {
			var abilities = unit.Abilities;
			if (abilities.Count > i)
			{
				UnitAbility ability = abilities[i];
				abilitySprite.sprite2D = ResourceService.Instance.LoadSprite(ability.SpriteName);
				abilitySprite.gameObject.SetActive(true);
			}
			else
			{
				abilitySprite.gameObject.SetActive(false);
			}
		});
		
		GameObject abilityObject = characterNameTransform.Find("Ability").gameObject;
		abilityObject.SetActive(true);
		
		// FavoriteAnchorStorage
		
		GameObject favoriteObject = detailTopTransform.Find("FavoriteAnchors/Favorite").gameObject;
		
		// Favourite is offered only for the player's own units outside the album modes; the sprite
		// is set in every case so it matches the unit's state whenever it is shown.
		if (IsAlbumType || IsAlbumWithoutStoryType)
		{
			favoriteObject.SetActive(false);
		}
		else if (unit.IsMyUnit)
		{
			favoriteObject.SetActive(true);
		}
		else
		{
			favoriteObject.SetActive(false);
		}
		favoriteSprite.spriteName = unit.FavoriteSpriteName;
		
		// StoryAnchorStorage
		
		GameObject storyObject = detailTopTransform.Find("StoryAnchors/Story").gameObject;
		
		// Owned units show the story button whenever a story exists; other units show it only in
		// Album mode, which is how AlbumWithoutStory differs from Album here.
		if (unit.IsMyUnit)
		{
			storyObject.SetActive(unit.HasStory);
		}
		else
		{
			if (IsAlbumType)
			{
				storyObject.SetActive(unit.HasStory);
			}
			else
			{
				storyObject.SetActive(false);
			}
		}
		
		// PartnerAnchorStorage
		
		partnerIconList.ForEachWithIndex((PartnerIcon partnerIcon, int i) => {
			// Every one of the three icons is prepared on each call, with null passed for slots
			// past the partner count.
			var partnerInstances = unit.PartnerInstances;
			if (partnerInstances.Count > i)
			{
				Unit partner = partnerInstances[i];
				partnerIcon.Prepare(unit, partner, i);
			}
			else
			{
				partnerIcon.Prepare(unit, null, i);
			}
		});
		
		// Status
		
		Transform characterStatus = detailBottomTransform.Find("Status/Scroll View/Grid/CharacterStatus");	
		
		UILabel Lv = characterStatus.Find("Lv/Lv/Number").GetComponent<UILabel>();
		UILabel next = characterStatus.Find("Lv/next").GetComponent<UILabel>();
		UISlider slider = characterStatus.Find("Lv/Slider").GetComponent<UISlider>();

		// Level reads as current over the awakened maximum, for example 35/60.
		Lv.text = string.Format("{0}/{1}",unit.Level, unit.AwakeMaxLevel);
		// Below max level, the label shows the remaining exp and the slider shows Exp/NextExp; for
		// example, Exp 450 and NextExp 1000 print next 550 and set the slider to 0.45. At max
		// level the label is empty and the slider full.
		next.text = unit.IsMaxLevel ? string.Empty : string.Format("next {0}",(unit.NextExp - unit.Exp).NumberWithDelimiter());
		slider.value = unit.IsMaxLevel ? 1f : (float)unit.Exp / (float)unit.NextExp;

		UILabel hp = characterStatus.Find("Status/HP/Number").GetComponent<UILabel>();
		UILabel attack = characterStatus.Find("Status/Attack/Number").GetComponent<UILabel>();
		UILabel speed = characterStatus.Find("Status/Speed/Number").GetComponent<UILabel>();
		
		// The bracketed hex value is a label colour tag, so the bonus text in parentheses renders
		// in a green tint after the base number.
		hp.text = string.Format("{0}[00FF7F]({1})", unit.MaxHp, unit.HpBonusText);
		attack.text = string.Format("{0}[00FF7F]({1})", unit.Attack, unit.AttackBonusText);
		speed.text = string.Format("{0}[00FF7F]({1})", unit.Speed, unit.SpeedBonusText);
		
		Transform partnerStatus = detailBottomTransform.Find("Status/Scroll View/Grid/PartnerStatus");
		
		UILabel hpPartner = partnerStatus.Find("Status/HP/Number").GetComponent<UILabel>();
		UILabel attackPartner = partnerStatus.Find("Status/Attack/Number").GetComponent<UILabel>();
		UILabel speedPartner = partnerStatus.Find("Status/Speed/Number").GetComponent<UILabel>();
		
		// The partner column is filled with +0 for every stat here.
		hpPartner.text = string.Format("+{0}", "0");
		attackPartner.text = string.Format("+{0}", "0");
		speedPartner.text = string.Format("+{0}", "0");
		
		GameObject statusObject = detailBottomTransform.Find("Status").gameObject;
		
		// Only Album mode hides the status block; AlbumWithoutStory keeps it.
		if (IsAlbumType)
		{
			statusObject.SetActive(false);
		}
		else
		{
			statusObject.SetActive(true);
		}
		
		// Status Butiton

		UIButton composition = detailBottomTransform.Find("Status/Composition").GetComponent<UIButton>();
		UIButton evolution = detailBottomTransform.Find("Status/Evolution").GetComponent<UIButton>();

		// Only Normal mode shows composition and evolution, and each button is enabled by the
		// unit's own flag.
		if (IsNormalType)
		{
			composition.gameObject.SetActive(true);
			evolution.gameObject.SetActive(true);

			composition.isEnabled = unit.IsAddSellPriceEmpty;
			evolution.isEnabled = unit.IsEvolutionable;
		}
		else
		{
			composition.gameObject.SetActive(false);
			evolution.gameObject.SetActive(false);
		}
		
		// SkillDetail
		
		Transform leaderSkillTransform = detailBottomTransform.Find("FooterStatus/Content/SkillDetail/LeaderSkill");
		
		UILabel leaderSkillLabel = leaderSkillTransform.Find("SkillLabel/SkillName").GetComponent<UILabel>();
		UILabel leaderSkillDetail = leaderSkillTransform.Find("SkillDetail").GetComponent<UILabel>();
		
		leaderSkillLabel.text = unit.Master.LeaderSkillResponse.Name;
		leaderSkillDetail.text = unit.Master.LeaderSkillResponse.Description;
		
		Transform skillTransform = detailBottomTransform.Find("FooterStatus/Content/SkillDetail/Skill");
		
		UILabel skillLabel = skillTransform.Find("SkillLabel/SkillName").GetComponent<UILabel>();
		UILabel skillDetail = skillTransform.Find("SkillDetail").GetComponent<UILabel>();
		UILabel skillMaxLv = skillTransform.Find("SkillLv").GetComponent<UILabel>();
		UILabel skillSpConsumption = skillTransform.Find("SkillLv/SkillTurn").GetComponent<UILabel>();
		
		skillLabel.text = unit.Master.ActiveSkillResponse.Name;
		skillDetail.text = unit.Master.ActiveSkillResponse.Description;
		skillMaxLv.text = string.Format("Lv.{0}", unit.SkillLevel);
		skillSpConsumption.text = string.Format("必要SP:{0}", unit.Skill.MaxGauge);

		// Ability

		PrepareAbilityList();

		// The no-ability message follows the master's ability list, while the grid follows
		// unit.Abilities; for album preview units both come from the same list.
		bool isExistAbility = unit.Master.AbilityResponseList.Count > 0;

		// this.abilityObject is the cached footer tab, not the local of the same name declared
		// above.
		GameObject abilityMessageObject = this.abilityObject.transform.Find("Message").gameObject;
		abilityMessageObject.SetActive(!isExistAbility);
		
		// ProfileDetail

		UILabel profileDetail = detailBottomTransform.Find("FooterStatus/Content/ProfileDetail/Scroll View/Grid/Label").GetComponent<UILabel>();
		
		profileDetail.text = unit.Description;
		UILabelTool.Wrap(profileDetail);
		// Height is set from the line count after wrapping, at 30 units per line; for example, a
		// description wrapped into 5 lines gets height 150.
		profileDetail.height = profileDetail.text.Split('\n').Length * 30;
		
		// Other
		
		PrepareBaseEffect();

		// Regalai
		PrepareRegaliaList();
	}

	/// <summary>
	/// Grid children are named 1 to MAX_ABILITY, one past the loop index; items past the unit's
	/// ability count are hidden so a previous unit's entries do not remain.
	/// </summary>
	protected void PrepareAbilityList()
	{
		for (int i  = 0; i < Unit.MAX_ABILITY; i++)
		{
			string path = (i+1).ToString();
			UnitAbilityListItem unitAbilityListItem = abilityGrid.transform.Find(path).GetComponent<UnitAbilityListItem>();

			if (i < unit.Abilities.Count)
			{
				unitAbilityListItem.Prepare(unit.Abilities[i]);
				unitAbilityListItem.gameObject.SetActive(true);
			}
			else
			{
				unitAbilityListItem.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Only units with IsArt get the base effect block; children named 1 to MAX_BASE_EFFECT are
	/// filled from the master's effect list and the rest are hidden.
	/// </summary>
	protected void PrepareBaseEffect()
	{
		var baseEffectObject = detailBottomTransform.FindGameObject("FooterStatus/Content/Other/BaseEffect");

		if (!unit.IsArt)
		{
			baseEffectObject.SetActive(false);
			return ;
		}
		baseEffectObject.SetActive(true);

		Transform effectGrid = baseEffectObject.transform.Find("Scroll View/Grid");

		for (int i  = 0; i < Unit.MAX_BASE_EFFECT; i++)
		{
			string path = (i+1).ToString();
			Transform baseEffectItem = effectGrid.Find(path);
			
			if (i < unit.Master.BaseEffect.Effects.Count)
			{
				this.PrepareBaseEffectItem(baseEffectItem, unit.Master.BaseEffect.Effects[i]);
				baseEffectItem.gameObject.SetActive(true);
			}
			else
			{
				baseEffectItem.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Type 0 effects show the name alone, and other types append the level, so a level 3 effect
	/// shows Name(Lv3); the icon path comes from the type id in both cases.
	/// </summary>
	protected void PrepareBaseEffectItem(Transform itemTransform, BaseEffectResponse effect)
	{
		UILabel nameLabel = itemTransform.FindComponent<UILabel>("SkillLabel/SkillName");
		UILabel detailLabel = itemTransform.FindComponent<UILabel>("SkillDetail");
		UI2DSprite iconImage = itemTransform.FindComponent<UI2DSprite>("SkillLabel/Icon");

		string spritePath = AssetPath.GetBaseEffectIconPath(effect.TypeId);

		if (effect.TypeId == 0)
		{
			nameLabel.text = effect.Name;
		}
		else
		{
			nameLabel.text = string.Format("{0}(Lv{1})", effect.Name, effect.Level);
		}
		detailLabel.text = effect.Description;
		iconImage.sprite2D = ResourceService.Instance.LoadSprite(spritePath);
	}

	/// <summary>
	/// Regalia needs a human unit and a non-album mode, so both Normal and LongTap pass.
	/// </summary>
	protected bool IsRegaliaEnable
	{
		get
		{
			if (!unit.IsHuman)
			{
				// 人族以外は無効
				return false;
			}

			switch (detailType)
			{
			case DetailType.Album:
			case DetailType.AlbumWithoutStory:
				// 図鑑から呼ばれた時は無効
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Rebuilds the list from scratch on each call: DestroyAll clears the previous unit's rows, and
	/// Reposition and SetHorizontalAnchor lay out the rows created below.
	/// </summary>
	protected void PrepareRegaliaList()
	{
		if (!IsRegaliaEnable)
		{
			regaliaList.gameObject.SetActive(false);
			return ;
		}
		regaliaList.gameObject.SetActive(true);

		regaliaList.DestroyAll();

		var regalias = unit.Regalias;
		for (int i = 0; i < regalias.Count; i++) {
			var regalia = regalias [i];
			// Null entries get no row, so the list shows only filled slots.
			if (regalia != null) {
				var obj = regaliaList.CreateListItemObject ();
				var row = obj.GetComponent<UnitDetailRegaliaListRow> ();
				row.Prepare (regalia);
			}
		}
		regaliaList.Reposition ();
		regaliaList.SetHorizontalAnchor ();
	}

	protected void TeardownRegaliaList ()
	{
		regaliaList.DestroyAll ();
		regaliaList.Teardown ();
	}

	/// <summary>
	/// Hides the ability items under the grid; GetComponentsInChildren without includeInactive
	/// returns only active items, which are the only ones that need hiding.
	/// </summary>
	protected void TeardownAbilityList()
	{
		UnitAbilityListItem[] abilityList = abilityGrid.GetComponentsInChildren<UnitAbilityListItem>();
		foreach (var ability in abilityList)
		{
			ability.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The motion view is active only around the character carousel's Prepare, so the carousel is
	/// prepared with that child enabled; it is then hidden again.
	/// </summary>
	protected void PrepareUI()
	{
		motionView.gameObject.SetActive(true);

		// CharacterAnchorStorage
		{
			var characterCarousel = this.characterGrid.GetComponent<FlickCarouselComponent> ();
			characterCarousel.Prepare (characterCenterOnChild);
			characterCarousel.onFlick = (direction) => {
				SoundEffect.PlaySE (SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SwipeNormal);
			};
		}

		motionView.gameObject.SetActive(false);
		
		// BottomTransformAnchorStorage
		
		for (int i = 1; i <= 4; i++)
		{
			// Tab 1 starts selected with its overlay removed, and tabs 2 and 3 start off. Tab 4
			// becomes the base-effect tab for IsArt units, otherwise the regalia tab when regalia
			// is enabled, otherwise it is hidden; IsArt wins when both hold.
			var key = string.Format("FooterStatus/Tab{0}", i);
			var tabObject = detailBottomTransform.Find(key).gameObject;
			var tab = tabObject.GetComponent<UIToggle>();
			
			if (i == 1)
			{
				tab.Set(true);
				OnBottomTabClick(tabObject);
			}
			else
			{
				if (i == 4) {
					var label = tabObject.transform.FindComponent<UILabel> ("Label");
					if (unit.IsArt) {
						tabObject.SetActive (true);
						label.text = "拠点効果";
					} else if (IsRegaliaEnable) {
						tabObject.SetActive (true);
						label.text = "レガリア";
					} else {
						tabObject.SetActive (false);
					}
				}
				tab.Set(false);
			}
		}
		
		// CharacterStatusAnchorStorage
		
		var statusCarousel = this.statusGrid.GetComponent<FlickCarouselComponent>();
		var statusCenterOnChild = this.statusCenterOnChild;
		statusCarousel.Prepare (statusCenterOnChild);
		statusCarousel.onFlick = (direction) => {

			SoundEffect.PlaySE (SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SwipeNormal);
		};
		
		// Centering CharacterStatus marks indicator 1 and shows only the right arrow; any other
		// page marks indicator 2 and shows only the left arrow. A null centre is ignored.
		statusCenterOnChild.onCenter = (GameObject centeredObject) => {
			if (centeredObject == null)
			{
				return ;
			}

			foreach (UISprite indicatorObj in indicatorObject.transform.GetComponentsInChildren<UISprite>())
			{
				int objNumber = centeredObject.name == "CharacterStatus" ? 1 : 2;
				bool isActive = indicatorObj.name == objNumber.ToString();
				indicatorObj.spriteName = isActive ? "carousel01" : "carousel00";
				leftArrowObject.SetActive(false);
				rightArrowObject.SetActive(false);
				
				if (objNumber == 1)
				{
					rightArrowObject.SetActive(true);
				}
				if (objNumber == 2)
				{
					leftArrowObject.SetActive(true);
				}
			}
		};

		Transform characterStatusTransform = detailBottomTransform.Find("Status/Scroll View/Grid/CharacterStatus");
		// Starts the status carousel on the character status page.
		statusCenterOnChild.CenterOn(characterStatusTransform);
		
		illustArrow.gameObject.SetActive(false);
		
		Transform partnerTransform = detailBottomTransform.Find("Partner");
		
		// While ENABLE_PARTNER is false, the partner panel is hidden and the status scroll view
		// and centering are disabled, leaving only the character status page.
		if (ENABLE_PARTNER && !IsAlbumType)
		{
			partnerTransform.gameObject.SetActive(true);
			statusSrollView.enabled = true;
			statusCenterOnChild.enabled = true;
		}
		else
		{
			partnerTransform.gameObject.SetActive(false);
			statusSrollView.enabled = false;
			statusCenterOnChild.enabled = false;
		}
		
		GameObject touchAreaObject = vacancyAreaButton.gameObject;
		
		List<GameObject> touchAreaObjectList = new List<GameObject>(){touchAreaObject};

		// A left flick goes to the next unit and a right flick to the previous one; the swipe
		// sound plays for any flick, even when there is no unit to move to.
		FlickComponent flickComponent = vacancyAreaButton.GetComponent<FlickComponent>();
		flickComponent.Prepare(touchAreaObjectList);
		flickComponent.onFlick = (direction) => {
			if (direction == FlickComponent.Direction.Left)
			{
				NextDetail();
			}
			if (direction == FlickComponent.Direction.Right)
			{
				PreviousDetail();
			}
			SoundEffect.PlaySE (SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SwipeNormal);
		};

		// Regalia slots get a click handler only in Normal mode or when isEditable is set;
		// otherwise they are prepared with no handler.
		if (IsRegaliaEnable)
		{
			regaliaSelect.gameObject.SetActive(true);
			if (detailType == DetailType.Normal || isEditable)
			{
				regaliaSelect.Prepare (unit.Regalias, unit.MaxRegaliaCount, this.OnRegaliaClick);
			}
			else
			{
				regaliaSelect.Prepare (unit.Regalias, unit.MaxRegaliaCount, null);
			}
		}
		else
		{
			regaliaSelect.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Registers the top and bottom anchors as slide parts, with points given in each parent's
	/// local space: the top moves between y 670 stored and 492 active, and the bottom between -1000
	/// and -260.
	/// </summary>
	protected void PreparePart()
	{
		var topStoredPosition = topAnchorObject.transform.parent.TransformPoint(new Vector3(0f, 670f, 0f));
		var topActivePosition = topAnchorObject.transform.parent.TransformPoint(new Vector3(0f, 492f, 0f));
		AddPart(topAnchorObject, topStoredPosition, topActivePosition);
		
		var bottomStoredPosition = bottomAnchorObject.transform.parent.TransformPoint(new Vector3(0f, -1000f, 0f));
		var bottomActivePosition = bottomAnchorObject.transform.parent.TransformPoint(new Vector3(0f, -260f, 0f));
		AddPart(bottomAnchorObject, bottomStoredPosition, bottomActivePosition);
	}
	
	/// <summary>
	/// Queues the backgrounds, illustration, icon, motion, dress-up parts, ability sprites and art
	/// effect bundle, so they are requested as part of the PrepareAssetBundle that Prepare waits
	/// on.
	/// </summary>
	protected override void PrepareAssetBundleCore()
	{
		ResourceService.Instance.WillFetch(AssetPath.GetBackground("MyPage/UnitDetailBG"));
		ResourceService.Instance.WillFetch(AssetPath.GetBackground("MyPage/UnitBG"));
		ResourceService.Instance.WillFetch(AssetPath.GetBackground("MyPage/MotionIllustrationBG"));
		
		ResourceService.Instance.WillFetch(unit.IllustAssetBundlePath);
		
		ResourceService.Instance.WillFetch(unit.IconAssetBundlePath);
		ResourceService.Instance.WillFetch(unit.CurrentMotionAssetBundlePath);
		
		unit.EquippedDressupParts.ForEach(item => {
			ResourceService.Instance.WillFetch(item.PartsAssetBundlePath);
		});
		
		unit.Abilities.ForEach(ability => {
			ResourceService.Instance.WillFetch(ability.SpriteName);
		});
		
		ResourceService.Instance.WillFetch(GuildBattleService.ART_EFFECT_ASSET_BUNDLE_PATH);
	}
	
	// EventTrigger
	
	public void OnBottomTabClick(GameObject selectedTab)
	{
		// Covers all four tabs with their overlays, then uncovers the selected one, so exactly one
		// tab is uncovered.
		Transform footerStatus = detailBottomTransform.Find("FooterStatus");
		
		footerStatus.Find("Tab1/Overlay").gameObject.SetActive(true);
		footerStatus.Find("Tab2/Overlay").gameObject.SetActive(true);
		footerStatus.Find("Tab3/Overlay").gameObject.SetActive(true);
		footerStatus.Find("Tab4/Overlay").gameObject.SetActive(true);
		
		selectedTab.transform.Find("Overlay").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Picks the status page by the clicked object's name; any other name does nothing.
	/// </summary>
	public void OnArrowClick(GameObject gameObject)
	{
		Transform characterStatusTransform = statusGrid.transform.Find("CharacterStatus");
		Transform partnerStatusTransform = statusGrid.transform.Find("PartnerStatus");
		
		if (gameObject.name == "ArrowR")
		{
			statusCenterOnChild.CenterOn(partnerStatusTransform);
		}
		
		if (gameObject.name == "ArrowL")
		{
			statusCenterOnChild.CenterOn(characterStatusTransform);
		}
	}
	
	/// <summary>
	/// Cycles idle, attack, victory and back to idle; from index 2 the increment gives 3, which
	/// equals the map count, so it wraps to 0 and plays idle.
	/// </summary>
	public void OnMotionClick()
	{
		motionIndex++;
		if (motionIndex >= motionIndexNameMap.Count)
		{
			motionIndex = 0;
		}
		string motionName = motionIndexNameMap[motionIndex];
		
		switch (motionName)
		{
			case "idle":
				unitMotion.Animation.Idle();
				break;
			case "attack":
				unitMotion.Animation.AttackLoop();
				break;
			case "victory":
				unitMotion.Animation.Victory();
				break;
			default:
				break;
		}
	}
	
	public void OnVacancyAreaClick()
	{
		OnLoupeClick();
	}
	
	/// <summary>
	/// Enters full-illustration mode: the anchors are unset so the parts can slide off, the back
	/// button and back key are rerouted to OnIllustClick, and the views come to the foreground only
	/// after the slide-out. OnIllustClick undoes each of these steps.
	/// </summary>
	public void OnLoupeClick()
	{
		AnchorStorage.Instance.Add(topAnchorObject);
		AnchorStorage.Instance.Add(bottomAnchorObject);
		AnchorStorage.Instance.UnsetAll();

		motionView.Prepare(unit);
		vacancyAreaButton.isEnabled = false;

		EventDelegate ed = new EventDelegate(this, "OnIllustClick");
		Page.BackButton.onClick.Clear();
		Page.BackButton.onClick.Add(ed);
		Page.BackButton.GetComponent<SoundEffectComponent>().AddMissingEvent();

		// The page manager's back-key handler is removed before OnIllustClick is added, so the
		// back key returns to the detail view instead of leaving the page.
		SingletonMonoBehaviour<BackKeyService>.Instance.RemoveHandler(Page.manager.OnBackKey);
		SingletonMonoBehaviour<BackKeyService>.Instance.AddHandler(OnIllustClick);

		SlideOutAll().Done(() => {
			
			illustView.SetForeground(true);
			motionView.SetForeground(true);
			illustArrow.gameObject.SetActive(true);
		});
	}
	
	/// <summary>
	/// Views drop to the background before the slide-in; input, anchors, the back button and the
	/// back-key handler are restored only when the slide-in finishes, so back stays bound to
	/// OnIllustClick until then.
	/// </summary>
	public void OnIllustClick()
	{
		illustView.SetForeground(false);
		motionView.SetForeground(false);
		illustArrow.gameObject.SetActive(false);
		
		SlideInAll().Done(() => {

			UseBackground("MyPage/UnitBG");
			vacancyAreaButton.isEnabled = true;
			AnchorStorage.Instance.SetAll();

			EventDelegate ed = new EventDelegate(Page.manager, "OnBackTap");
			Page.BackButton.onClick.Clear();
			Page.BackButton.onClick.Add(ed);
			Page.BackButton.GetComponent<SoundEffectComponent>().AddMissingEvent();
			
			SingletonMonoBehaviour<BackKeyService>.Instance.RemoveHandler(OnIllustClick);
			SingletonMonoBehaviour<BackKeyService>.Instance.AddHandler(Page.manager.OnBackKey);
		});
	}
	
	/// <summary>
	/// After confirmation, the favourite is flipped locally before the request is sent, so the
	/// sprite changes at once; if the request fails, RestoreFavorites flips it back. The prompt
	/// says register when the unit is not yet a favourite and remove otherwise.
	/// </summary>
	public void OnFavoriteClick()
	{
		var favoriteString = !unit.IsFavorite ? "登録" : "解除";
		var message = string.Format("{0}を\nお気に入り{1}しますか？", unit.Name, favoriteString);
		Popup.Instance.Open(message).Done(() => {
			
			OnToggleFavoriteClick();
			
			SaveFavoriteUnitsRequest request = new SaveFavoriteUnitsRequest();
			request.Units = CreateSaveFavoriteUnitsRequestParameter();
			
			Requester requester = new Requester();
			requester
				.Add(request)
				.Done((API.Response res) => {})
				.Fail(res => RestoreFavorites());
			requester.Start();
		});
	}
	
	/// <summary>
	/// Used both for the immediate change and to undo it, since a second toggle restores the
	/// previous state.
	/// </summary>
	public void OnToggleFavoriteClick()
	{
		unit.ToggleFavorite();
		favoriteSprite.spriteName = unit.FavoriteSpriteName;
	}
	
	public void OnCompositeClick()
	{
		ChangeCompositionPage(unit.Id);
	}
	
	public void OnEvolutionClick()
	{
		ChangeEvolutionPage(unit.Id);
	}
	
	/// <summary>
	/// Shows the scene loader and reads the story, then fetches the tips resources, hides the
	/// loader and plays the story, resuming the page BGM when playback ends; each step waits on the
	/// previous one's Done.
	/// </summary>
	public virtual void OnStoryClick()
	{
		var storyId = unit.StoryId;

		Requester requester = new Requester();
		ReadStoryRequest request = new ReadStoryRequest();
		
		SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Scene);
		
		request.StoryId = storyId;

		requester
			.Add(request)
			.Done((API.Response res) => {
	            ReadStoryResponse response = (ReadStoryResponse)res;
				StoryService.Instance.Prepare(response.Story);

				var resourceLoading = ResourceService.Instance.Fetch(LoadingManager.Param.Tips);
				resourceLoading.Done(() => {

					SingletonMonoBehaviour<LoadingManager>.Instance.Hide();

					var storyPlaying = StoryService.Instance.Play();
					storyPlaying.Done(() => {

						Page.ResumeBGM(PageBgm.MyPage);
					});
				});
			});
		requester.Start();
	}

	/// <summary>
	/// An index at or past the regalia count is a locked slot and starts the unlock flow; for
	/// example, with 2 entries, index 2 asks to unlock.
	/// </summary>
	protected void OnRegaliaClick(int index)
	{
		if (index >= unit.Regalias.Count)
		{
			UnlockRegaliaWithConfirm();
			return ;
		}
		var equippedRegalia = unit.Regalias[index];
		var listBuilder = new RegaliaBasicListPage.ListBuilder ();
		// Returns a reason string to block a candidate or null to allow it; the checks run in
		// order, so a regalia already on this unit reports that reason before any conflict check.
		listBuilder = listBuilder.SetLockChecker (regalia => {
			
			if (unit.RegaliaIds.Contains(regalia.Id))
			{
				return "装備中です";
				
			}
			else if (unit.Regalias.IsConflict(index, regalia))
			{
				return "同種のレガリアを装備しています";
				
			}
			else if (!regalia.IsEquipable(unit))
			{
				return "装備不可";
			}
			else
			{
				return null;
			}
		});
		var listBuilder2 = listBuilder.SetIsFiltered (
			regalia => RegaliaSortPopup.FilterSetting.CurrentFilters.IsFilteredRegalia (regalia));
		// Removal is offered only when the slot already holds a regalia, and choosing a regalia
		// equips it into this index.
		var listBuilder3 = listBuilder2.SetRemovable(equippedRegalia != null).SetOnSelect (regalia => {
			this.EquipRegalia(unit, index, regalia);
		});
		RegaliaBasicListPage.ChangePageAdditive(
			listBuilder3,
			true
		);
	}

	/// <summary>
	/// Returns to the previous page once the equip observable emits.
	/// </summary>
	private void EquipRegalia(Unit unit, int index, Regalia regalia)
	{
		RegaliaUtil
			.EquipRegalia(unit, index, regalia)
			.Subscribe(_ =>
			{
				Page.GoBackPage();
			});
	}
	
	// 使用する
	private void UnlockRegaliaWithConfirm()
	{
		// Does nothing when the unit cannot unlock another slot.
		if (!unit.CanUnlockRegalia)
		{
			return ;
		}
		// Looks for an unlock item matching the unit's rarity; with none or a zero count the user
		// only gets a message, otherwise a confirmation comes before the unlock request.
		RegaliaUnlockItem item = UserService.Instance.ItemList
			.OfType<RegaliaUnlockItem>()
			.FirstOrDefault(x => x.RarityId == unit.RarityId);
		
		string message;
		if (item == null || item.Count <= 0)
		{
			message = string.Format("{0}を\n所持していません", RegaliaUnlockItem.GetItemName(unit.RarityId));
			Popup.Instance.Message(message);
		}
		else
		{
			message = string.Format("{0}を{1}{2}所持しています\n1{2}使用して{3}の装備枠を解放させますか？", 
				item.Name, item.Count, item.Suffix, unit.Master.Name);
			Popup.Instance.Confirm(message).Done(() =>
			{
				UnlockRegaliaCore(item);
			});
		}
	}
	
	/// <summary>
	/// On success, user and unit data are updated from the response, a message is shown, and the
	/// slot view is refreshed from unit.Regalias.
	/// </summary>
	private void UnlockRegaliaCore(Item item)
	{
		Requester requester = new Requester();
		
		RegaliaUnlockRequest request = new RegaliaUnlockRequest();
		
		request.UnitId = this.unit.Id;
		
		requester
		.Add(request)
		.Done((API.Response res) => {
			RegaliaUnlockResponse response = (RegaliaUnlockResponse)res;
			
			UserService.Instance.UpdateFromResponse(response.Updates);
			UserService.Instance.UpdateUnitsFromResponses(response.UpdateUnits);
			
			// Message
			var message = string.Format("{0}の装備枠が解放されました", unit.Master.Name);
			Popup.Instance.Message(message);
			
			// Refresh
			this.regaliaSelect.Refresh(this.unit.Regalias);
		})
		.Fail((API.Response res) => {
			Debug.Log(((ErrorResponse)res).Message);
		});
		
		requester.Start();
	}

	/// <summary>
	/// Album preview units are built fresh from master data, so Album mode matches by id and the
	/// other modes by reference. When the unit is not found, IndexOf gives -1, so next selects
	/// index 0.
	/// </summary>
	protected void NextDetail()
	{
		if (unitList == null)
		{
			return ;
		}

		int index = 0;
		if (detailType == DetailType.Album)
		{
			var strIdUnitList = unitList.Select(x => x.Id).ToList();
			index = strIdUnitList.IndexOf(unit.Id) + 1;
		}
		else
		{
			index = unitList.IndexOf(unit) + 1;
		}

		if (index < unitList.Count)
		{
			Unit tmp = unitList[index];
			ChangeDetailUnit(tmp);
		}
	}
	
	/// <summary>
	/// At the first unit, or when the unit is not found (-1 - 1 = -2), the index is negative and
	/// nothing happens.
	/// </summary>
	protected void PreviousDetail()
	{
		if (unitList == null)
		{
			return ;
		}

		int index = 0;
		if (detailType == DetailType.Album)
		{
			var strIdUnitList = unitList.Select(x => x.Id).ToList();
			index = strIdUnitList.IndexOf(unit.Id) - 1;
		}
		else
		{
			index = unitList.IndexOf(unit) - 1;
		}
		
		if (index >= 0)
		{
			Unit tmp = unitList[index];
			ChangeDetailUnit(tmp);
		}
	}

	/// <summary>
	/// Album modes go back through PrepareAlbumCore so the next unit's master data is loaded and a
	/// new preview unit is built; other modes use the list's unit directly.
	/// </summary>
	private void ChangeDetailUnit(Unit unit)
	{
		if (detailType == DetailType.Album || detailType == DetailType.AlbumWithoutStory)
		{
			// アルバムから呼ばれた時は、アルバム用の取得処理を行う
			PrepareAlbumCore(unit, detailType);
		}
		else
		{
			this.Prepare(unit, detailType);
		}
	}

	/// <summary>
	/// Sends one entry pairing partnerChange.unitId with the current unit's partner ids; on
	/// success, user data is updated and the observer completes, and on failure the message is
	/// logged and an error is raised.
	/// </summary>
	private IObservable<UniRx.Unit> ExecuteSavePartner()
	{
		return Observable.Create<UniRx.Unit>(observer =>
		{
			Requester requester = new Requester ();
			SavePartnerRequest request = new SavePartnerRequest ();

			List<object> parameter = new List<object> ();
			parameter.Add (new Dictionary<string, object> {
				{ "id", partnerChange.unitId },
				{ "partner_ids",     unit.PartnerIds.ConvertAll<object>(val => val)}
			});
			request.PartnerInfos = parameter;

			requester
			.Add(request)
			.Done((API.Response res) => {
				SavePartnerResponse response = (SavePartnerResponse)res;
				UserService.Instance.UpdateFromResponse (response.Updates);

				observer.OnNext (UniRx.Unit.Default);
				observer.OnCompleted ();
			})
			.Fail((API.Response res) => {
				Debug.Log (((ErrorResponse)res).Message);
				observer.OnError (new Exception ());
			});

			requester.Start ();
			return null;
		});
	}
	
	/// <summary>
	/// Builds a one-item list with this unit's id and favourite flag, read after the local toggle
	/// has been applied.
	/// </summary>
	private List<object> CreateSaveFavoriteUnitsRequestParameter()
	{
		var parameter = new List<object>();
		var parameterDictionary = new Dictionary<string, object>();
		parameterDictionary["id"] = unit.Id;
		parameterDictionary["favorite"] = unit.Favorite;
		parameter.Add(parameterDictionary);
		
		return parameter;
	}
	
	/// <summary>
	/// Undoes the immediate change by toggling once more.
	/// </summary>
	private void RestoreFavorites()
	{
		OnToggleFavoriteClick();
	}
}
