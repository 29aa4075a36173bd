/*
 * Shows one evolution choice in a carousel: the base unit and its evolved form side by side with
 * their stats and idle actors, plus the material slots the evolution needs. Prepare must be called
 * first. It stores the units and the evolution map, fills both status panels, creates the actors,
 * sets up the awake-count row and fills the item slots, in that order. Changing the awake count
 * through the row calls OnAwakeChange. That notifies onAwakeCountChange, rescales each material
 * requirement by SeedUnitCount and redraws the evolved unit. Teardown destroys each panel's
 * UnitMotion object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class EvolutionCarouselItem : MonoBehaviour
{
	private Unit baseUnit;
	private Unit evolutionUnit;
	private API.EvolutionMapResponse evolutionMap;
	private ItemCountIncrementRow evolutionAwakeCountIncrementRow;

	[SerializeField] private List<Transform> itemTransforms;

	/// <summary>
	/// Built once on first read from evolutionMap.RequiredItems, so evolutionMap must already be
	/// set by Prepare. Each entry is cast to a dictionary whose "id" and "count" values are cast to
	/// int. A later change to the map is not picked up.
	/// </summary>
	private List<EvolutionMaterial> RequiredItemList
	{
		get
		{
			if (requiredItemList == null)
			{
				requiredItemList = new List<EvolutionMaterial>();
				foreach (var _required_item in evolutionMap.RequiredItems)
				{
					var required_item = (Dictionary<string, object>) _required_item;

					int itemId = (int) required_item["id"];
					int itemCount = (int) required_item["count"];

					var evolionMaterial = new EvolutionMaterial(itemId);
					evolionMaterial.Count = itemCount;

					requiredItemList.Add(evolionMaterial);
				}
			}

			return requiredItemList;
		}
	}

	private List<EvolutionMaterial> requiredItemList;

	/// <summary>
	/// Caches the user's items of type EvolutionMaterial on first read, so possession counts stay
	/// as they were at that moment for the life of this item.
	/// </summary>
	private List<Item> UserEvolutionMaterials
	{
		get
		{
			if (userEvolutionMaterials == null)
			{
				userEvolutionMaterials = SingletonMonoBehaviour<UserService>.Instance.ItemList.FindAll(item =>
				{
					return item.ItemType == ItemType.EvolutionMaterial;
				});
			}

			return userEvolutionMaterials;
		}
	}

	private List<Item> userEvolutionMaterials;

	// 進化駒
	public int SeedUnitCount
	{
		get
		{
			// 引数で渡される駒も含めるので1足して返す
			return evolutionAwakeCountIncrementRow.Count + 1;
		}
	}

	/// <summary>
	/// This is the row's raw count, without the extra one that SeedUnitCount adds.
	/// </summary>
	public int EvolutionAwakeCount
	{
		get { return evolutionAwakeCountIncrementRow.Count; }
	}

	// ベースユニットのTransform
	private Transform BaseUnitTransform
	{
		get
		{
			if (baseUnitTransform == null)
			{
				// The child named "1" holds the base unit panel. The child named "2" in
				// EvolutionUnitTransform holds the evolved unit.
				baseUnitTransform = transform.Find("1");
			}

			return baseUnitTransform;
		}
	}

	private Transform baseUnitTransform;

	// 進化後ユニットのTransform
	private Transform EvolutionUnitTransform
	{
		get
		{
			if (evolutionUnitTransform == null)
			{
				evolutionUnitTransform = transform.Find("2");
			}

			return evolutionUnitTransform;
		}
	}

	private Transform evolutionUnitTransform;

	public void Prepare(Unit baseUnit, Unit evolutionUnit, API.EvolutionMapResponse evolutionMap)
	{
		this.baseUnit = baseUnit;
		this.evolutionUnit = evolutionUnit;
		this.evolutionMap = evolutionMap;

		// The evolved panel is first drawn with the unit's own awake count.
		// PrepareAwakeIncrementItem redraws it with the row's starting count.
		UpdateUnitStatus(BaseUnitTransform, this.baseUnit, false);
		UpdateUnitStatus(EvolutionUnitTransform, this.evolutionUnit, true);

		PrepareMotion();
		PrepareAwakeIncrementItem();
		// PrepareItem must run after PrepareAwakeIncrementItem, because required counts are
		// multiplied by SeedUnitCount, which reads the row set up there.
		PrepareItem();
	}

	public void Teardown()
	{
		TeardownMotion();
	}

	private void UpdateUnitStatus(Transform unitTransform, Unit unit, bool isEvolutionUnit)
	{
		// This color tag prefixes only HP, attack and speed, marking the evolved panel's values.
		// Level, name and exp are written without it.
		string nScolorCode = isEvolutionUnit ? "[46fda6]" : "[ffffff]";
		unitTransform.Find("UnitStatus/Lv/Number").GetComponent<UILabel>().text = unit.Level.ToString();
		unitTransform.Find("UnitStatus/Hp/Status").GetComponent<UILabel>().text = string.Format("{0}{1}", nScolorCode, unit.ComputeHp(unit.Level));
		unitTransform.Find("UnitStatus/Attack/Status").GetComponent<UILabel>().text = string.Format("{0}{1}", nScolorCode, unit.ComputeAtk(unit.Level));
		unitTransform.Find("UnitStatus/Speed/Status").GetComponent<UILabel>().text = string.Format("{0}{1}", nScolorCode, unit.Speed);
		unitTransform.Find("UnitStatus/Attribute").GetComponent<UISprite>().spriteName = unit.Attr.SpriteName;
		unitTransform.Find("UnitStatus/Type").GetComponent<UISprite>().spriteName = unit.JobTypeSpriteName;
		unitTransform.Find("Name").GetComponent<UILabel>().text = unit.Name;
		unitTransform.Find("UnitStatus/TotalExp").GetComponent<UILabel>().text = String.Format("Exp:{0}", unit.TotalExp);

		// 覚醒を表示
		GameObject awakeCountObject = unitTransform.Find("Name/Awake").gameObject;
		UILabel awakeCount = awakeCountObject.transform.Find("Label").GetComponent<UILabel>();
		// The awake badge is hidden when the count is zero or less, but its label text is still
		// written.
		awakeCountObject.SetActive(unit.AwakeCount > 0);
		awakeCount.text = unit.AwakeCount.ToString();
	}

	// ベースユニット/進化ユニットのアクター生成
	private void PrepareMotion()
	{
		UIActor actor = UIActorService.Instance.Create(baseUnit, BaseUnitTransform.gameObject);
		actor.Animation.MyPageIdle();

		UIActor evolutionActor = UIActorService.Instance.Create(evolutionUnit, EvolutionUnitTransform.gameObject);
		evolutionActor.Animation.MyPageIdle();
	}

	private void TeardownMotion()
	{
		// Expects a child named UnitMotion under each panel. DestroyImmediate removes it at once
		// rather than at the end of the frame.
		GameObject baseObject = BaseUnitTransform.Find("UnitMotion").gameObject;
		DestroyImmediate(baseObject);

		GameObject evolutionObject = EvolutionUnitTransform.Find("UnitMotion").gameObject;
		DestroyImmediate(evolutionObject);
	}

	// 覚醒させるかどうか
	private void PrepareAwakeIncrementItem()
	{
		// 覚醒させる最大数
		int awakeCount = Mathf.Max(baseUnit.AwakeCount - baseUnit.AwakeCountByItem, 0);

		// The cap counts only awakenings not gained through items. For example, AwakeCount 5 and
		// AwakeCountByItem 2 give 3, and a negative difference is floored at 0.
		evolutionAwakeCountIncrementRow = transform.FindComponent<ItemCountIncrementRow>("AwakeCount");
		evolutionAwakeCountIncrementRow.MaxCount = awakeCount;
		evolutionAwakeCountIncrementRow.onChange = row =>
		{
			OnAwakeChange();
		};

		// The row starts at the maximum, so by default every such awakening is carried over. The
		// evolved unit is given the same count and redrawn to match.
		evolutionAwakeCountIncrementRow.Prepare(awakeCount);

		evolutionUnit.AwakeCount = awakeCount;
		UpdateUnitStatus(EvolutionUnitTransform, evolutionUnit, true);
	}

	private void PrepareItem()
	{
		// Slots beyond the number of required materials are hidden, and materials beyond the
		// number of slots are not shown.
		for (int i = 0; i < itemTransforms.Count; i++)
		{
			if (RequiredItemList.Count <= i)
			{
				itemTransforms[i].gameObject.SetActive(false);
				continue;
			}

			itemTransforms[i].gameObject.SetActive(true);
			var item = itemTransforms[i];
			var requiredItem = RequiredItemList[i];

			// Each need scales with SeedUnitCount. A material with count 3 and an awake count of 2
			// needs 3 × 3 = 9, and owning fewer shows the possession count in the shortfall color.
			int requireItemCount = RequireItemCount(requiredItem);
			// A material the user does not own counts as 0.
			var ownItem = UserEvolutionMaterials.Find(_item => _item.Id == requiredItem.Id);

			int possessionCount = (ownItem == null) ? 0 : ownItem.Count;
			string colorCode = possessionCount < requireItemCount ? "[fa9696]" : "[46fda6]";

			var needLabel = item.Find("Need").GetComponent<UILabel>();
			var possessionLabel = item.Find("Possession").GetComponent<UILabel>();
			var itemSprite = item.Find("Item").GetComponent<UI2DSprite>();

			item.gameObject.SetActive(true);
			needLabel.text = string.Format("必要数{0}", requireItemCount);
			possessionLabel.text = string.Format("{0}所持数{1}", colorCode, possessionCount);
			itemSprite.sprite2D = requiredItem.Sprite;
		}
	}

	public void OnAwakeChange()
	{
		// Listeners run before this item's labels and evolved unit are refreshed.
		if (onAwakeCountChange != null)
		{
			onAwakeCountChange(this);
		}

		// Only the Need and Possession labels are rewritten here, while slot visibility and
		// sprites set by PrepareItem stay as they are. The index from ForEachWithIndex starts at 0
		// and picks the slot in itemTransforms directly.
		RequiredItemList.ForEachWithIndex((requiredItem, i) =>
		{
			var item = itemTransforms[i];
			int requireItemCount = RequireItemCount(requiredItem);
			var ownItem = UserEvolutionMaterials.Find(_item => _item.Id == requiredItem.Id);

			int possessionCount = (ownItem == null) ? 0 : ownItem.Count;
			string colorCode = possessionCount < requireItemCount ? "[fa9696]" : "[46fda6]";

			var needLabel = item.Find("Need").GetComponent<UILabel>();
			var possessionLabel = item.Find("Possession").GetComponent<UILabel>();

			needLabel.text = string.Format("必要数{0}", requireItemCount);
			possessionLabel.text = string.Format("{0}所持数{1}", colorCode, possessionCount);
		}, 0);

		// Copies the row's count onto the evolved unit so its awake badge and status match the
		// selection.
		evolutionUnit.AwakeCount = evolutionAwakeCountIncrementRow.Count;
		UpdateUnitStatus(EvolutionUnitTransform, evolutionUnit, true);
	}

	public System.Action<EvolutionCarouselItem> onAwakeCountChange;

	/// <summary>
	/// The material's base count is multiplied by SeedUnitCount, which is the awake count plus one.
	/// </summary>
	private int RequireItemCount(EvolutionMaterial requiredItem)
	{
		return requiredItem.Count * SeedUnitCount;
	}
}
