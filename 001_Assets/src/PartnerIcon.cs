/*
 * Shows one partner slot of a unit and sends taps on it to the partner change list. Prepare picks
 * the look from two things: whether a partner is given, and whether the index is below the unit's
 * PartnerCapacity. A partner shows its icon and an attribute-tinted frame, an open empty slot
 * shows Empty, and a closed slot shows Lock. Only filled or open slots get a click handler. The
 * handler records the change in ChangeablePage.partnerChange and then opens the partner list page.
 */
using System;
using UnityEngine;

public class PartnerIcon : MonoBehaviour
{
	public Unit unit;
	public Unit partnerUnit;
	public int index;

	public void Prepare(Unit unit, Unit partnerUnit, int index)
	{
		this.unit = unit;
		this.partnerUnit = partnerUnit;
		this.index = index;

		var hasPartner  = this.partnerUnit != null;
		// The index counts from 0, so with capacity 2 the indices 0 and 1 are open and index 2 is
		// locked.
		var isOpen      = this.unit.PartnerCapacity > this.index;

		var icon = base.transform.Find("Icon").GetComponent<UI2DSprite>();
		var frame = base.transform.Find("Frame").GetComponent<UISprite>();
		var empty = base.transform.Find("Empty").GetComponent<UISprite>();
		var sprite_lock = base.transform.Find("Lock").GetComponent<UISprite>();

		if (hasPartner)
		{
			icon.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(
				this.partnerUnit.IconPath
			);
			icon   .gameObject.SetActive(true);

			frame.color = this.partnerUnit.Attr.BaseColor;
			frame  .gameObject.SetActive(true);

			empty  .gameObject.SetActive(false);
			sprite_lock.gameObject.SetActive(false);
		}
		else
		{
			icon   .gameObject.SetActive(false);

			frame  .gameObject.SetActive(false);

			empty  .gameObject.SetActive(   isOpen);
			sprite_lock.gameObject.SetActive(  !isOpen);
		}
		// A locked empty slot gets no handler. A filled slot opens an exchange, and an empty open
		// slot opens a new partner choice.
		if (hasPartner || isOpen)
		{
			var partnerChangeType = hasPartner ? ChangeablePage.PartnerChange.Type.EXCHANGE : ChangeablePage.PartnerChange.Type.NEW;
			this.EnablePartnerClick(base.transform, partnerChangeType);
		}
	}

	private void EnablePartnerClick(Transform partnerItemTransform, ChangeablePage.PartnerChange.Type type)
	{
		// The delegate looks up OnPartnerClick by name on this component. Its two parameters are
		// filled in the method's order: first the slot's GameObject, then the change type.
		EventDelegate eventDelegate = new EventDelegate(this, "OnPartnerClick");

		EventDelegate.Parameter objectParameter = eventDelegate.parameters[0];

		EventDelegate.Parameter typeParameter = eventDelegate.parameters[1];

		// オブジェクト部分のParameterの値を設定
		objectParameter.obj = partnerItemTransform.gameObject;

		// Param部分のParameterの値を設定
		var partnerChangeType = new UnitDetailPageBase.PartnerChangeType();
		partnerChangeType.type = type;
		typeParameter.value = partnerChangeType;

		var button        = partnerItemTransform.GetComponent<UIButton>();
		// Clearing first keeps repeated Prepare calls from stacking handlers on the button.
		button.onClick.Clear();
		button.onClick.Add(eventDelegate);
	}

	public void OnPartnerClick(GameObject partnerObject, UnitDetailPageBase.PartnerChangeType partnerChangeType)
	{
		var type         = partnerChangeType.type;
		// The slot index is read from the GameObject's name rather than the index field. The
		// object must be named with an integer, or Int32.Parse throws.
		var partnerIndex = Int32.Parse(partnerObject.name);

		// All change fields are set before the page switch below.
		ChangeablePage.partnerChange.unitId           = this.unit.Id;
		ChangeablePage.partnerChange.partnerId        = this.unit.FindPartnerIdByIndex(partnerIndex);
		ChangeablePage.partnerChange.changeType       = type;
		ChangeablePage.partnerChange.partnerIdsIndex  = partnerIndex;
		ChangeablePage.ChangeListPage(UnitListPage.Action.PARTNER);
	}
}
