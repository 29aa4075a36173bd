using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Item.
/// </summary>
public class Item
{
	/// <summary>
	/// Initializes a new instance of the <see cref="Item"/> class.
	/// </summary>
	public Item ()
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="Item"/> class.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="id">Identifier.</param>
	/// <param name="count">Count.</param>
	/// <param name="name">Name.</param>
	/// <param name="itemParams">Parameter.</param>
	public Item(ItemType type, int id, int count = 1, string name = "", Dictionary<string, object> itemParams = null)
	{
		// The defaults are Count 1, an empty name and null Params.
		ItemType = type;
		Id = id;
		Count = count;
		Name = name;
		Params = itemParams;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="Item"/> class.
	/// </summary>
	/// <param name="dropItemResponse">Drop item response.</param>
	public Item(API.DropItemResponse dropItemResponse)
	{
		// TypeId is cast without checking. Id comes from the child master, not from the drop
		// itself.
		ItemType = (ItemType)dropItemResponse.TypeId;
		Id = dropItemResponse.ChildMasterId;
		Count = dropItemResponse.Count;
		Params = dropItemResponse.Params;
		Name = dropItemResponse.Name;
	}
	
	/// <summary>
	/// 個
	/// </summary>
	private static string COUNTER = "個";
	/// <summary>
	/// 枚
	/// </summary>
	private static string SHEET = "枚";
	/// <summary>
	/// ポイント
	/// </summary>
	private static string POINT = "pt";
	/// <summary>
	/// 冊
	/// </summary>
	private static string VOLUME = "冊";
	/// <summary>
	/// 曲
	/// </summary>
	private static string MUSIC = "曲";
	/// <summary>
	/// 体
	/// </summary>
	private static string UNIT = "体";
	
	/// <summary>
	/// アイテム種別と接尾辞の対応表
	/// </summary>
	public static Dictionary<ItemType, string> TypeSuffixMap = new Dictionary<ItemType, string> {
			{ ItemType.LunaStone, COUNTER },
			{ ItemType.Zeru, COUNTER },
			{ ItemType.FreeGachaPoint, POINT },
			{ ItemType.GachaTicket, SHEET },
			{ ItemType.UnitCompositeMaterial, COUNTER },
			{ ItemType.UnitSkillMaterial, VOLUME },
			{ ItemType.UnitExceedLimitItem, VOLUME },
			{ ItemType.PlayerItem, COUNTER },
			{ ItemType.UnlockQuestItem, COUNTER },
			{ ItemType.ExchangeableItem, SHEET },
			{ ItemType.BgImageItem, COUNTER },
			{ ItemType.BgMusicItem, MUSIC },
			{ ItemType.EvolutionMaterial, COUNTER },
			{ ItemType.DressupItem, COUNTER },
			{ ItemType.Unit, UNIT },
			{ ItemType.Stamp, COUNTER },
			{ ItemType.GuildBattleAbilityItem, COUNTER },
			{ ItemType.Regalia, COUNTER },
			{ ItemType.RegaliaUnlockItem, COUNTER },
			{ ItemType.RegaliaCompositeMaterial, COUNTER},
			{ ItemType.RegaliaEvolutionMaterial, COUNTER},
			{ ItemType.ContributionPoint, POINT},
			{ItemType.Degree, COUNTER},
			{ItemType.UnlockStoryItem, COUNTER},
	};
	
	/// <summary>
	/// Gets the type of the item.
	/// </summary>
	/// <value>The type of the item.</value>
	public ItemType ItemType { get; protected set; }
	/// <summary>
	/// Gets the name of the snake case type.
	/// </summary>
	/// <value>The name of the snake case type.</value>
	public string SnakeCaseTypeName { get; protected set; }
	
	/// <summary>
	/// Gets the identifier.
	/// </summary>
	/// <value>The identifier.</value>
	public int Id { get; protected set; }
	/// <summary>
	/// Gets the name.
	/// </summary>
	/// <value>The name.</value>
	public string Name { get; protected set; }
	/// <summary>
	/// Gets or sets the count.
	/// </summary>
	/// <value>The count.</value>
	public int Count { get; set; }
	/// <summary>
	/// Gets or sets the used count.
	/// </summary>
	/// <value>The used count.</value>
	public int UsedCount { get; set; }
	/// <summary>
	/// Gets or sets the parameter.
	/// </summary>
	/// <value>The parameter.</value>
	public Dictionary<string,object> Params { get; set; }
	
	/// <summary>
	/// Gets the description.
	/// </summary>
	/// <value>The description.</value>
	public string Description {
		get {
			// Looked up from master data on every access; nothing is cached.
			return SingletonMonoBehaviour<ResourceService>.Instance.LoadFromMaster (AssetPath.GetItemDescription(this.ItemType), this.Id);
		}
	}
	
	/// <summary>
	/// Gets the description.
	/// </summary>
	/// <value>The description.</value>
	public string SimpleDescription {
		get {
			return SingletonMonoBehaviour<ResourceService>.Instance.LoadFromMaster (AssetPath.GetItemSimpleDescription(this.ItemType), this.Id);
		}
	}

    /// <summary>
    /// Gets the seq identifier.
    /// </summary>
    /// <value>The seq identifier.</value>
    public int SeqId {
        get {
            return GetSeqId(this.ItemType, this.Id);
        }
    }

    /// <summary>
    /// Gets the seq identifier.
    /// </summary>
    /// <returns>The seq identifier.</returns>
    /// <param name="itemType">Item type.</param>
    /// <param name="id">Identifier.</param>
    public static int GetSeqId(ItemType itemType, int id) {
        // Packs type and id into one int. For example, type 3 and id 42 give 300042. The result is
        // unique only while id stays between 0 and 99999.
        return ((int)itemType) * 100000 + id;
    }

	/// <summary>
	/// Gets the suffix.
	/// </summary>
	/// <value>The suffix.</value>
	public string Suffix {
		// Types missing from TypeSuffixMap throw KeyNotFoundException.
		get { return TypeSuffixMap [this.ItemType]; }
	}
	
	/// <summary>
	/// Gets the reserved count.
	/// </summary>
	/// <value>The reserved count.</value>
	public int ReservedCount {
		// Goes negative if UsedCount exceeds Count.
		get { return Count - UsedCount; }
	}
	
	/// <summary>
	/// Gets the sprite path.
	/// </summary>
	/// <value>The sprite path.</value>
	public SpritePath SpritePath {
		get { return Item.FindSpritePath (this.ItemType, this.Id, this.Params); }
	}
	
	/// <summary>
	/// Gets the sprite.
	/// </summary>
	/// <value>The sprite.</value>
	public Sprite Sprite {
		get { return Item.FindSprite (this.ItemType, this.Id, this.Params); }
	}
	
	/// <summary>
	/// Gets the icon asset bundle path.
	/// </summary>
	/// <value>The icon asset bundle path.</value>
	public string IconAssetBundlePath {
		get {
			return AssetPath.GetItem (ItemType, Id, Params);
		}
	}

	/// <summary>
	/// Creates the coin.
	/// 所持ゼニーを作成する
	/// </summary>
	public static Item CreateCoin(int count) {
		// Coin is reused only to carry a count, with id 1 typed as Zeru.
		var coin = new Coin(1, count);
		coin.ItemType = ItemType.Zeru;
		return coin;
	}

	/// <summary>
	/// Creates the medal.
	/// ギルドメダルを作成する
	/// </summary>
	public static Item CreateMedal(int count){
		// The same Coin shape with id 2, retyped as ExchangeableItem.
		var coin = new Coin(2, count);
		coin.ItemType = ItemType.ExchangeableItem;
		return coin;
	}
	
	/// <summary>
	/// Create the specified response.
	/// </summary>
	/// <param name="response">Response.</param>
	public static Item Create(API.ItemResponse response)
	{
		var childMasterId = response.Id;
		var itemParams = response.Master.Params;
		Item item = null;

		// Dispatches on the snake-case type string. Unlisted types fall back to a plain Item whose
		// ItemType is never assigned.
		switch (response.Type) {
		case "unit_composite_material":
			item = new UnitCompositeMaterial (childMasterId, itemParams);
			break;
		case "unit_skill_material":
			item = new UnitSkillMaterial (childMasterId, itemParams);
			break;
		case "unit_exceed_limit_item":
			item = new UnitExceedLimitItem (childMasterId, itemParams);
			break;
		case "player_item":
			item = new PlayerItem (childMasterId, itemParams);
			break;
		case "evolution_material":
			item = new EvolutionMaterial (childMasterId, itemParams);
			break;
		case "unlock_quest_item":
			item = new UnlockQuestItem (childMasterId, itemParams);
			break;
		case "exchangeable_item":
			item = new ExchangeableItem (childMasterId, itemParams);
			break;
		case "bg_image_item":
			item = new BgImageItem (childMasterId, itemParams);
			break;
		case "bg_music_item":
			item = new BgMusicItem (childMasterId, itemParams);
			break;
		case "dressup_item":
			item = new DressupItem (childMasterId, itemParams);
			break;
		case "regalia_unlock_item":
			item = new RegaliaUnlockItem (childMasterId, itemParams);
			break;
		case "regalia_composite_material":
			item = new RegaliaCompositeMaterial (childMasterId, itemParams);
			break;
		case "regalia_evolution_material":
			item = new RegaliaEvolutionMaterial (childMasterId, itemParams);
			break;
		case "gacha_ticket":
			item = new GachaTicket (childMasterId, itemParams);
				break;
		case "unlock_story_item":
			item = new UnlockStoryItem(childMasterId, itemParams);
			break;
		default:
			item = new Item ();
			break;
		}
		// These are set after construction, so they replace the Count of 1 that the subclasses get
		// from the base call.
		item.Name = response.Master.Name;
		item.Count = response.Count;
		item.UsedCount = response.UsedCount;
		// This is the only place SnakeCaseTypeName is filled in.
		item.SnakeCaseTypeName = response.Type;
		return item;
	}
	
	/// <summary>
	/// Wills the fetch asset bundle.
	/// </summary>
	/// <param name="itemType">Item type.</param>
	/// <param name="childMasterId">Child master identifier.</param>
	/// <param name="parameters">Parameters.</param>
	public static void WillFetchAssetBundle (ItemType itemType, int childMasterId, Dictionary<string, object> parameters)
	{
		SingletonMonoBehaviour <ResourceService>.Instance.WillFetch (AssetPath.GetItem (itemType, childMasterId, parameters), priority : 0);
	}
	
	/// <summary>
	/// Finds the sprite resource path.
	/// </summary>
	/// <returns>The sprite path.</returns>
	/// <param name="itemType">Item type.</param>
	/// <param name="childMasterId">Child master identifier.</param>
	/// <param name="parameters">Parameters.</param>
	public static SpritePath FindSpritePath (ItemType itemType, int childMasterId, Dictionary<string, object> parameters)
	{
		string assetPath = string.Empty;
		string spriteName = string.Empty;

		// Enum.GetName gives the member name, e.g. "Zeru", and returns null for an undefined
		// value.
		var snakeName = System.Enum.GetName (typeof(ItemType), itemType);

		switch (itemType) {
		case ItemType.LunaStone:
		case ItemType.Zeru:
		case ItemType.ContributionPoint:
		case ItemType.FreeGachaPoint:
			assetPath = string.Format ("Items/Other/{0}", snakeName.TitleCase());
			break;
		case ItemType.BgMusicItem:
			// Every background music item shares one icon.
			assetPath = string.Format ("Items/Bgmusicitem/Common");
			break;
		case ItemType.Stamp:
			// Stamps and regalia point into a shared asset and name a sprite inside it. All other
			// types leave SpriteName empty.
			var stamp = Stamp.getStamp(childMasterId);
			assetPath = stamp.AssetPath;
			spriteName = stamp.SpriteName;
			break;
		case ItemType.Regalia:
			var iconPathData = RegaliaUtil.GetIconPath(parameters);
			assetPath = iconPathData.AssetPath;
			spriteName = iconPathData.SpriteName;
			break;
		case ItemType.Degree:
			assetPath = Degree.AssetBundleFilePath(parameters);
			break;
		case ItemType.Unit:
			assetPath = string.Format("Units/Icon/{0}", childMasterId);
			break;
		default:
			// For example, type DressupItem with id 5 gives "Items/DressupItem/5".
			assetPath = string.Format ("Items/{0}/{1}", snakeName, childMasterId);
			break;
		}

		return new SpritePath () {
			AssetPath = assetPath,
			SpriteName = spriteName
		};
	}
	
	/// <summary>
	/// Finds the sprite.
	/// </summary>
	/// <returns>The sprite.</returns>
	/// <param name="itemType">Item type.</param>
	/// <param name="childMasterId">Child master identifier.</param>
	/// <param name="parameters">Parameters.</param>
	public static Sprite FindSprite (ItemType itemType, int childMasterId, Dictionary<string, object> parameters)
	{
		var spritePath = FindSpritePath (itemType, childMasterId, parameters);
		return SingletonMonoBehaviour <ResourceService>.Instance.LoadSprite (spritePath.AssetPath,
			spritePath.SpriteName);
	}
	
	/// <summary>
	/// Gets the description.
	/// </summary>
	/// <returns>The description.</returns>
	/// <param name="itemType">Item type.</param>
	/// <param name="childMasterId">Child master identifier.</param>
	public static string GetDescription (ItemType itemType, int childMasterId)
	{
		switch(itemType) {
		// レリクスはモデルで持ってるデータを取得
		case ItemType.Regalia:
			// An unknown regalia id gives an empty string instead of throwing.
			if(SingletonMonoBehaviour<UserService>.Instance.RegaliaMasterMap.ContainsKey(childMasterId))
				return SingletonMonoBehaviour<UserService>.Instance.RegaliaMasterMap[childMasterId].Description;
			else
				return string.Empty;
			
		default:
			return SingletonMonoBehaviour<ResourceService>.Instance.LoadFromMaster(AssetPath.GetItemDescription(itemType), childMasterId);
		}
	}
	
	/// <summary>
	/// Gets the medal icon sprite name.
	/// </summary>
	/// <returns>The medal icon sprite name.</returns>
	/// <param name="id">Identifier.</param>
	public static string GetMedalIconSpriteName (int id)
	{
		// Only these medal ids have an icon. Any other id returns null, which callers must handle.
		switch (id) {
		// 決闘
		case 610:
			return "MultiMedal";
		
		// ギルド
		case 602:
			return "GuildMedal";

		// 殿堂
		case 601:
			return "Realmmedal";

		// ドレス
		case 600:
			return "DressMedal";

		default:
			return null;
		}
	}
}
