/*
 * Fills one row that shows a shared art unit, the guild member who owns it and an area name, and
 * the same object can be reused across calls. Prepare caches the Member and MemberStatus
 * transforms only on the first call, then rebinds the click handler and fills the art, area and
 * owner parts. Clicking the Member button pushes the current page onto the stack, tears it down
 * and opens the unit detail page for the unit bound most recently.
 */
using System;
using UniRx;
using UnityEngine;

public class SharedArtListItem : MonoBehaviour
{
	/// <summary>
	/// Guards PrepareOnce so that the transform lookups run only on the first Prepare.
	/// </summary>
	private bool isPrepared;

	/// <summary>
	/// Kept so that a later Prepare can dispose the previous handler; without this, one click would
	/// open a page for each earlier unit.
	/// </summary>
	private IDisposable clickSubscription;

	private Transform memberTransform;

	private Transform memberStatusTransform;

	private void PrepareCache()
	{
		this.memberTransform = base.transform.Find("Member");
		this.memberStatusTransform = this.memberTransform.Find("MemberStatus");
	}

	private void PrepareOnce()
	{
		PrepareCache();
	}

	public void Prepare(Unit artUnit, GuildMember unitOwner, int baseIndex, Page viaPage)
	{
		if (!this.isPrepared)
		{
			PrepareOnce();
			this.isPrepared = true;
		}

		var button = this.memberTransform.GetComponent<UIButton>();
		if (this.clickSubscription != null)
		{
			this.clickSubscription.Dispose();
		}
		this.clickSubscription = button.OnClickAsObservable().Subscribe(_ => {
			PrepareUnitDetailPage(artUnit);
		});

		Transform transform;
		transform = this.memberTransform.Find("GuildMemberUnitIcon");
		LongTapPlayerInfomationComponent longTapPlayerInfomationComponent;
		longTapPlayerInfomationComponent = transform.GetComponent<LongTapPlayerInfomationComponent>();
		bool showFriendlyButton;
		// The friendly button is hidden when the row is shown from a GuildDetailPage and shown
		// when it comes from any other page.
		showFriendlyButton = !(viaPage is GuildDetailPage);
		longTapPlayerInfomationComponent.Prepare(unitOwner.UserId, showFriendlyButton);
		PrepareArtUnit(artUnit);
		PrepareBaseInfo(baseIndex);
		PrepareArtOwner(unitOwner);
	}

	public void Teardown()
	{
	}

	private void PrepareArtUnit(Unit artUnit)
	{
		Transform unitListItemTransform = this.memberTransform.Find("UnitListItem");
		var artUnitIcon = unitListItemTransform.Find("icon").GetComponent<UI2DSprite>();
		artUnitIcon.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(artUnit.IconPath);
		UILabel characterNameLabel = this.memberTransform.Find("CharacterName").GetComponent<UILabel>();
		UILabel artUnitLabelLabel = unitListItemTransform.Find("Level").GetComponent<UILabel>();
		UILabel artUnitAwakeLabel = unitListItemTransform.Find("Awake").GetComponent<UILabel>();
		characterNameLabel.text = artUnit.Master.Name;
		artUnitLabelLabel.text = artUnit.LevelText;
		Unit.SetAwakeLabel(artUnit, artUnitAwakeLabel);
		this.PrepareAreaEffect(this.memberTransform, artUnit);
	}

	private void PrepareBaseInfo(int baseIndex)
	{
		string areaName;
		areaName = GuildAreaName.AreaIndexToString(baseIndex);
		GameObject areaNameObject;
		areaNameObject = this.memberTransform.Find("AreaName").gameObject;
		// Hides the AreaName object when the index gives an empty name, so no blank label appears.
		if (areaName != string.Empty)
		{
			UILabel areaNameLabel;
			areaNameLabel = this.memberTransform.Find("AreaName/Label").GetComponent<UILabel>();
			areaNameObject.SetActive(true);
			areaNameLabel.text = areaName;
		}
		else
		{
			areaNameObject.SetActive(false);
		}
	}

	private void PrepareArtOwner(GuildMember member)
	{
		// Set active on every Prepare, whatever its earlier state.
		this.memberStatusTransform.gameObject.SetActive(true);
		string name;
		name = member.Name;
		Unit artUnit;
		artUnit = member.LeaderUnit;
		Transform transform;
		transform = this.memberTransform.Find("GuildMemberUnitIcon");
		Transform transform2;
		transform2 = transform.Find("icon");
		// The owner icon shows the member's leader unit, not the art unit.
		transform2.GetComponent<UI2DSprite>().sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(artUnit.IconPath);
		UILabel nameLabel;
		nameLabel = this.memberStatusTransform.Find("GuildMemberName/Name").GetComponent<UILabel>();
		UILabel labelLabel;
		labelLabel = transform.Find("Level").GetComponent<UILabel>();
		UILabel awakeLabel;
		awakeLabel = transform.Find("Awake").GetComponent<UILabel>();
		nameLabel.text = name;
		labelLabel.text = artUnit.LevelText;
		Unit.SetAwakeLabel(artUnit, awakeLabel);
	}

	private void PrepareAreaEffect(Transform targetTransform, Unit art)
	{
		// Slots are numbered from 1, so i = 0 fills AreaEffect/1. With two effects, slots 1 and 2
		// get an icon and a level (level 3 shows as Lv3), and every higher slot is hidden.
		for (int i = 0; i < Unit.MAX_BASE_EFFECT; i++)
		{
			string path;
			path = string.Format("AreaEffect/{0}", i + 1);
			Transform transform;
			transform = targetTransform.Find(path);
			if (i < art.Master.BaseEffect.Effects.Count)
			{
				API.BaseEffectResponse baseEffect;
				baseEffect = art.Master.BaseEffect.Effects[i];
				// A TypeId of 0 hides its slot instead of loading an icon.
				if (baseEffect.TypeId == 0)
				{
					transform.gameObject.SetActive(false);
				}
				else
				{
					transform.FindComponent<UI2DSprite>("Icon").sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(AssetPath.GetBaseEffectIconPath(baseEffect.TypeId));
					transform.FindComponent<UILabel>("Lv").text = string.Format("Lv{0}", baseEffect.Level);
					transform.gameObject.SetActive(true);
				}
			}
			else
			{
				transform.gameObject.SetActive(false);
			}
		}
	}

	private void PrepareUnitDetailPage(Unit unit)
	{
		// The current page is pushed onto the stack before it is torn down and replaced by the
		// detail page.
		Page.stack.Push(Page.current);
		Page.current.Teardown();
		UnitDetailPage.Show(unit);
	}
}
