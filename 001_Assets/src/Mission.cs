/*
 * Holds one mission copied from an API.MissionResponse, with achievement, progress and reward type
 * derived from its fields, and orders missions for display. FromResponse copies the response
 * fields into the settable properties, either when the response constructor runs or on an existing
 * instance. SortMissions puts missions with higher Progress first. Within each progress group,
 * missions with a nonzero SortOrder come before those with zero, and each part is ordered by
 * SortOrder ascending.
 */
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

/// <summary>
/// ミッション.
/// </summary>
public class Mission
{
	// ソート
	public int OriginalSortOrder { get; set; }
	public int SortOrder { get { return OriginalSortOrder; } }

	public int Id { get; set; }
	public string Description { get; set; }

	public int ItemId { get; set; }
	public int ItemTypeId { get; set; }
	public int ChildMasterId { get; set; }
	public string ItemName { get; set; }
	public int ItemCount { get; set; }
	public int Count { get; set; }
	public int Border { get; set; }
	public bool IsLimited { get; set; }
	public bool IsUnitMission { get; set; }
	/// <summary>
	/// Achieved once Count reaches Border: Count 5 with Border 5 is achieved, Count 4 is not.
	/// </summary>
	public bool IsAchieved { get { return this.Count >= this.Border; } }
	public int MissionType { get; set; }
	public bool IsNew { get; set; }
	public bool IsApplied { get; set; }
	public Dictionary<string, object> ItemParams { get; set; }

	// time limit mission
	public int BeginAt { get; set; }
	public int EndAt { get; set; }
	public string RemainTime { get; set; }

	public ItemType ItemType
	{
		get
		{
			// Turns ItemTypeId into ItemType by parsing its decimal string, so the member is
			// chosen by numeric value; a numeric string is accepted even when no member has that
			// value.
			return (ItemType)System.Enum.Parse(typeof(ItemType), this.ItemTypeId.ToString());
		}
	}

	// 進捗率
	public float Progress
	{
		get
		{
			// Ratio of Count to Border held to 0..1, so 3 of 4 gives 0.75 and 6 of 4 gives 1.
			return Mathf.Clamp((float)this.Count / this.Border, 0, 1);
		}
	}

	public Mission() { }
	public Mission(API.MissionResponse response) : this()
	{
		FromResponse(response);
	}

	public void FromResponse(API.MissionResponse response)
	{
		this.Id = response.Id;
		this.Description = response.Description;
		// The response's sort order is stored here and read back through SortOrder, which
		// SortMissions uses.
		this.OriginalSortOrder = response.SortOrder;

		this.ItemId = response.ItemId;
		this.ItemTypeId = response.ItemTypeId;
		this.ChildMasterId = response.ChildMasterId;
		this.ItemName = response.ItemName;
		this.ItemCount = response.ItemCount;

		this.Count = response.Count;
		this.Border = response.Border;
		this.IsLimited = response.IsLimited;
		this.IsUnitMission = response.IsUnitMission;
		this.MissionType = response.MissionType;
		this.IsNew = response.IsNew;
		this.ItemParams = response.ItemParams;

		// only limited 
		this.BeginAt = response.BeginAt;
		this.EndAt = response.EndAt;
		this.RemainTime = response.RemainTime;
	}

	/// <summary>
	/// ソートして返す
	/// </summary>
	/// <returns>The missions.</returns>
	/// <param name="missions">Missions.</param>
	public static IEnumerable<Mission> SortMissions(IEnumerable<Mission> missions)
	{
		// 進捗率のグループ内→新規完了のグループ内→完了順に
		return missions
			.GroupBy(m => m.Progress)
			.OrderByDescending(g => g.Key)
			.SelectMany(progressGroup => progressGroup
				.GroupBy(m => m.SortOrder == 0)
				.OrderBy(subGroup => !subGroup.Key ? 0 : 1)
				.SelectMany(subGroup => subGroup.OrderBy(m => m.SortOrder)));
	}
}
