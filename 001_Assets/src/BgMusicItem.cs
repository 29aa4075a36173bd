/*
 * Builds a background-music item from a master parameter dictionary, a typed API response, or a
 * raw response dictionary, exposing asset name, home and battle flags and sort order.
 */
using System.Collections.Generic;

public class BgMusicItem: Item
{
	public BgMusicItem(int id, Dictionary<string, object> parameters) : base(ItemType.BgMusicItem, id)
	{
		this.ItemType = ItemType.BgMusicItem;
		// Each key must exist with exactly the cast type, or a KeyNotFoundException or
		// InvalidCastException is thrown.
		AssetName = (string)parameters["asset_name"];
		IsHome = (bool)parameters["home"];
		IsBattle = (bool)parameters["battle"];
		SortOrder = (int)parameters["sort_order"];
	}
	
	public BgMusicItem(int id): base(ItemType.BgMusicItem, id)
	{
	}
	
	/// <summary>
	/// This and the dictionary constructor use Item's parameterless constructor, so ItemType and
	/// Count are not set here.
	/// </summary>
	public BgMusicItem(API.UserBgMusicResponse bgMusicResponse)
	{
		Id = bgMusicResponse.Id;
		AssetName = bgMusicResponse.AssetName;
		Name = bgMusicResponse.Name;
		IsHome = bgMusicResponse.Home;
		IsBattle = bgMusicResponse.Battle;
		SortOrder = bgMusicResponse.SortOrder;
	}
	
	public BgMusicItem(Dictionary<string, object> bgMusicResponse)
	{
		Id = (int)bgMusicResponse["id"];
		AssetName = (string)bgMusicResponse["asset_name"];
		Name = (string)bgMusicResponse["name"];
		IsHome = (bool)bgMusicResponse["home"];
		IsBattle = (bool)bgMusicResponse["battle"];
		SortOrder = (int)bgMusicResponse["sort_order"];
	}
	
	public string AssetName { get; private set; }
	public bool IsHome { get; private set; }
	public bool IsBattle { get; private set; }
	public int SortOrder { get; private set; }
}
