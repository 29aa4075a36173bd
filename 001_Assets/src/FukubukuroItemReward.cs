/*
 * Wraps one reward of a Fukubukuro item. The reward is a unit when the response carries a
 * UnitMaster, and otherwise a plain item described by ItemMaster. IsUnit drives every branch: the
 * sprite path, the asset bundle path and the row prefab each pick the unit or item variant from
 * it.
 */
using UnityEngine;

public class FukubukuroItemReward
{
	private GameObject itemPrefab;

	private GameObject unitPrefab;

	public FukubukuroItemReward(API.FukubukuroItemRewardResponse response)
	{
		this.ItemId = response.ItemId;
		this.Caution = response.Caution;
		this.Count = response.Count;
		this.DisplayOrder = response.DisplayOrder;
		this.ItemMaster = response.ItemMaster;
		// UnitMaster stays null for item rewards, and the item branches below then read
		// ItemMaster, so an item reward needs ItemMaster set.
		if (response.UnitMaster != null)
		{
			this.UnitMaster = UnitMasterData.CreateHero(response.UnitMaster);
		}
	}

	public int ItemId { get; private set; }

	public int Count { get; private set; }

	public int DisplayOrder { get; private set; }

	public API.ItemMasterResponse ItemMaster { get; private set; }

	public UnitMasterData UnitMaster { get; private set; }

	public string Caution { get; private set; }

	private GameObject ItemPrefab
	{
		get
		{
			// Each instance loads its prefab on first access and caches it; if Resources.Load
			// finds nothing it returns null, and the load is tried again on the next access.
			if (this.itemPrefab == null)
			{
				this.itemPrefab = Resources.Load<GameObject>("Fukubukuro/FukubukuroDetailItem");
			}
			return this.itemPrefab;
		}
	}

	private GameObject UnitPrefab
	{
		get
		{
			if (this.unitPrefab == null)
			{
				this.unitPrefab = Resources.Load<GameObject>("Fukubukuro/FukubukuroDetailUnit");
			}
			return this.unitPrefab;
		}
	}

	public bool IsUnit
	{
		get
		{
			return !(this.UnitMaster == null);
		}
	}

	public SpritePath SpritePath
	{
		get
		{
			if (this.IsUnit)
			{
				// A unit reward uses its medal asset path as its sprite path.
				return new SpritePath(this.AssetBundlePath, null);
			}
			return Item.FindSpritePath((ItemType)this.ItemMaster.TypeId, this.ItemMaster.ChildMasterId, this.ItemMaster.Params);
		}
	}

	public string AssetBundlePath
	{
		get
		{
			if (this.IsUnit)
			{
				return Unit.GetMedalPath(this.UnitMaster.Id);
			}
			return AssetPath.GetItem((ItemType)this.ItemMaster.TypeId, this.ItemMaster.ChildMasterId, null);
		}
	}

	public GameObject RowPrefab
	{
		get
		{
			if (this.IsUnit)
			{
				return this.UnitPrefab;
			}
			return this.ItemPrefab;
		}
	}

	public bool HasCaution
	{
		get
		{
			return !string.IsNullOrEmpty(this.Caution);
		}
	}
}
