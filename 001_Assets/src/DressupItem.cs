using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ドレスアップアイテムクラス
/// </summary>
public class DressupItem: Item
{
	/// <summary>
	/// The enum fields are unboxed to int before the enum cast, so the dictionary must hold boxed
	/// ints. Count keeps the base default of 1 until the caller sets it.
	/// </summary>
	public DressupItem(int id, Dictionary<string, object> parameters): base (ItemType.DressupItem, id)
	{
		Rarity = (int)parameters["rarity"];
		PositionType = (DressupPositionType)(int)parameters["parts_position"];
		EquipableType = (DressupEquipableType)(int)parameters["parts_type"];
		ItemType = ItemType.DressupItem;
		TargetUnitSeriesId = (int)parameters["target_unit_series_id"];
		MotionIndex = (int)parameters["motion_index"];
		BoutiqueBalloon = (string)parameters["boutique_balloon"];
	}
	
	public DressupItem(int id): base(ItemType.DressupItem, id)
	{
	}
	
	/// <summary>
	/// レアリティ
	/// </summary>
	/// <value>The rarity.</value>
	public int Rarity { get; private set; }
	
	/// <summary>
	/// 部位
	/// </summary>
	/// <value>The position.</value>
	public DressupPositionType PositionType { get; private set; }
	
	/// <summary>
	/// 装備可能種別
	/// </summary>
	/// <value>The type of the equipable.</value>
	public DressupEquipableType EquipableType { get; private set; }
	
	/// <summary>
	/// ターゲットのユニットのシリーズID
	/// </summary>
	/// <value>The target unit series identifier.</value>
	public int TargetUnitSeriesId { get; private set; }
	
	/// <summary>
	/// モーションのインデックス
	/// </summary>
	/// <value>The index of the motion.</value>
	public int MotionIndex { get; private set; }
	
	/// <summary>
	/// ブティックの吹き出し
	/// </summary>
	public string BoutiqueBalloon { get; private set; }
	
	/// <summary>
	/// スキンかどうか
	/// </summary>
	/// <value><c>true</c> if this instance is skin; otherwise, <c>false</c>.</value>
	public bool IsSkin {
		get {
			return EquipableType == DressupEquipableType.Skin;
		}
	}
	
	/// <summary>
	/// パーツが存在するAssetBundleのパスを取得
	/// </summary>
	/// <value>The parts asset bundle.</value>
	public string PartsAssetBundlePath {
		get {
			// This is the AssetBundle form and stays lower case. PartsAssetBundlePathById builds
			// the same string and must be kept in step with it.
			return string.Format("units/dressupitem/{0}", Id);
		}
	}
	
	/// <summary>
	/// パーツが存在するResourcesパスを取得
	/// </summary>
	/// <value>The parts asset bundle.</value>
	public string PartsPath {
		get {
			// The Resources path is capitalised, unlike the AssetBundle path above.
			return string.Format("Units/Dressupitem/{0}", Id);
		}
	}
	
	/// <summary>
	/// The name of parts
	/// </summary>
	/// <value>The name of the default parts.</value>
	public string DefaultPartsName {
		get {
			// Skin and any type not listed below leave this empty, so the getter returns an empty
			// string.
			var partsName = string.Empty;
			switch(EquipableType){
			case DressupEquipableType.HeadHat:
				partsName = "parts:p_hat";
				break;
			case DressupEquipableType.HeadBand:
				partsName = "parts:p_head";
				break;
			case DressupEquipableType.HeadSide:
				partsName = "parts:p_headL";
				break;
			case DressupEquipableType.FaceMask:
			// Masks and glasses share the same attachment point.
			case DressupEquipableType.FaceGlass:
				partsName = "parts:p_mask";
				break;
			case DressupEquipableType.Neck:
				partsName = "parts:p_neck";
				break;
			case DressupEquipableType.Back:
				partsName = "parts:p_back";
				break;
			case DressupEquipableType.Tail:
				partsName = "parts:p_tail";
				break;
			}
			
			if(string.IsNullOrEmpty(partsName)) {
				return string.Empty;
			} else {
				// Only the text after the first colon is returned, e.g. "parts:p_hat" gives
				// "p_hat".
				return partsName.Split(':')[1];
			}
		}
	}
	
	/// <summary>
	/// 指定したユニットが装備できるかどうか
	/// </summary>
	/// <returns><c>true</c> if this instance can equip the specified unit; otherwise, <c>false</c>.</returns>
	/// <param name="unit">Unit.</param>
	public bool CanEquip(Unit unit)
	{
		// Skins match on the unit's series; other parts match on the master's list of equipable
		// type ints.
		if(IsSkin){
			return TargetUnitSeriesId == unit.Master.SeriesId;
		} else {
			return unit.Master.EquipableTypes.Contains((int)EquipableType);
		}
	}
	
	/// <summary>
	/// ブティックで表示する際のアイコンに使用するパーツ名
	/// </summary>
	/// <value>The name of the icon.</value>
	public string IconName {
		get {
			return GetIconName(EquipableType);
		}
	}
	
	/// <summary>
	/// ブティックで表示する際のアイコンに使用するパーツ名を取得
	/// </summary>
	/// <returns>The icon name.</returns>
	/// <param name="equipableType">Equipable type.</param>
	public static string GetIconName(DressupEquipableType equipableType)
	{
		switch(equipableType){
		case DressupEquipableType.HeadHat:
			return "Head2";
		case DressupEquipableType.HeadBand:
			return "Head1";
		case DressupEquipableType.HeadSide:
			return "Head3";
		case DressupEquipableType.FaceMask:
			return "Face2";
		case DressupEquipableType.FaceGlass:
			return "Face1";
		case DressupEquipableType.Neck:
			return "Neck";
		case DressupEquipableType.Tail:
			return "Hip";
		case DressupEquipableType.Back:
			return "Back";
		// Skin and any unlisted type have no icon and get an empty string.
		default:
			// スキン
			return string.Empty;
		}
	}
	
	/// <summary>
	/// IDからパーツが存在するAssetBundleのパスを取得
	/// </summary>
	/// <returns>The asset bundle parts path by identifier.</returns>
	/// <param name="id">Identifier.</param>
	public static string PartsAssetBundlePathById(int id)
	{
		return string.Format("units/dressupitem/{0}", id);
	}
	
	/// <summary>
	/// 全てのドレスアップアイテム
	/// </summary>
	/// <value>The all.</value>
	public static IEnumerable<DressupItem> All { 
		get {
			// This is evaluated lazily, so ItemList is scanned again on every enumeration. An
			// entry typed DressupItem that is not a DressupItem instance yields null.
			return SingletonMonoBehaviour<UserService>.Instance.ItemList
			.Where(item => item.ItemType == ItemType.DressupItem)
			.Select(item => item as DressupItem);
		}
	}
	
	/// <summary>
	/// 所持しているドレスアップアイテム
	/// </summary>
	/// <value>The enables.</value>
	public static IEnumerable<DressupItem> Enables { 
		get {
			// Only items with a positive Count are treated as owned.
			return All.Where(item => item.Count > 0);
		}
	}
	
	/// <summary>
	/// 指定したIDのドレスアップアイテムを取得
	/// </summary>
	/// <returns>The by.</returns>
	/// <param name="id">Identifier.</param>
	public static DressupItem FindBy(int id)
	{
		// Returns null when no item has the id. With duplicate ids the first in ItemList wins.
		return All.FirstOrDefault(item => item.Id == id);
	}
}
