/*
 * Fills one pickup-bonus unit row with icons, stats, rarity, description and cut-in art, and makes
 * the unit tappable to open a detail page.
 */
using UnityEngine;

public class EventBonusUnitListItem : ScrollViewItem
{
	[SerializeField]
	private UISprite attributeIconSprite;

	[SerializeField]
	private UISprite realmIconSprite;

	[SerializeField]
	private UISprite jobIconSprite;

	[SerializeField]
	private UILabel nameLabel;

	[SerializeField]
	private UILabel hpLabel;

	[SerializeField]
	private UILabel attackLabel;

	[SerializeField]
	private UILabel speedLabel;

	[SerializeField]
	private UnitRarityIcon rarityIcon;

	[SerializeField]
	private UILabel descriptionLabel;

	[SerializeField]
	private SpriteRenderer unitRenderer;

	[SerializeField]
	private UIButton unitButton;

	public void Prepare(API.PickupBonusResponse res)
	{
		attributeIconSprite.spriteName = Unit.Attribute.Find(res.Unit.AttributeId).SpriteName;
		realmIconSprite.spriteName = Unit.GetRealmSpriteName(res.Unit.RealmId);
		jobIconSprite.spriteName = Unit.GetJobTypeSpriteName((JobType)res.Unit.TypeId);
		nameLabel.text = res.Unit.Name;
		hpLabel.text = res.Unit.MaxHp.ToString();
		attackLabel.text = res.Unit.MaxAtk.ToString();
		speedLabel.text = res.Unit.Speed.ToString();
		rarityIcon.SetRarity(res.Unit.RarityId);
		descriptionLabel.text = res.Description;
		unitRenderer.sprite = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(Unit.GetCutinPath(UnitType.Hero, res.Unit.Id));
		// On tap, the current page is pushed onto Page.stack and torn down before the UnitDetail
		// prefab is built on the L2 layer object.
		unitButton.SetOnClick(delegate
		{
			Page.stack.Push(Page.current);
			Page.current.Teardown();
			Page.Anchor anchor = new Page.Anchor(0, 0, 0, 0);
			Transform transform = Page.PreparePrefab("Units/Prefabs", "UnitDetail", Page.manager.L2Object, anchor);
			UnitDetailPage component = transform.GetComponent<UnitDetailPage>();
			// The detail page gets a new hero Unit that carries only the master id, shown in album
			// mode without the unit story.
			Unit.Parameter parameter = new Unit.Parameter();
			parameter.masterId = res.Unit.Id;
			Unit unit = new Unit(res.Unit.Id.ToString(), UnitType.Hero, parameter);
			component.PrepareAlbumWithoutUnitStory(unit);
		});
	}
}
