/*
 * Builds a guest companion from a quest's NPC response or from a saved hash, and carries the quest
 * id it belongs to. The response constructor creates the leader and helper heroes, names the guest
 * after the helper as it is at creation, and derives Id from the quest and the helper's master id.
 * ToHash and the hash constructor round-trip QuestId on top of the base Companion fields.
 */
using System.Collections.Generic;
using UnityEngine;
using API;

public class NonPlayerCharacter : Companion
{
	public NonPlayerCharacter(NonPlayerCharacterResponse response)
	{
		this.Type = Companion.Types.Npc;
		this.Message = string.Empty;
		this.Rank = 1; // reject companion normalizer
		this.LoggedAt = TimeTools.NowServerTime;
		this.LeaderUnit = Hero.Create(response.LeaderUnit);
		this.LeaderUnitResponse = response.LeaderUnit;
		this.HelperUnit = Hero.Create(response.HelperUnit);
		this.HelperUnitResponse = response.HelperUnit;
		// 名前は生成タイミングのユニット名で固定
		this.Name = this.HelperUnit.Name;

		// QuestId must be set before Id is formatted from it; quest 12 with helper master 305
		// gives "quest12-unit305".
		this.QuestId = response.QuestId;

		// generate id from unitId and questId
		this.Id = string.Format("quest{0}-unit{1}", this.QuestId, this.HelperUnit.MasterId);
	}

	public NonPlayerCharacter(Dictionary<string, object> hash) : base(hash)
	{
		// Unboxing cast: the hash must hold a boxed int under "QuestId", or the lookup or cast
		// throws.
		this.QuestId = (int)hash["QuestId"];
	}

	public int QuestId { get; protected set; }

	public override Dictionary<string, object> ToHash()
	{
		var hash = base.ToHash();
		hash["QuestId"] = this.QuestId;
		return hash;
	}

	public override Color LabelGradientTop
	{
		get { return new Color(1.0f, 0.6039216f, 0.7607843f); }
	}

	public override Color LabelGradientBottom
	{
		get { return new Color(1.0f, 0.0f, 0.39215687f); }
	}

	public override string ThumbnailLabel
	{
		get
		{
			return "Guest";
		}
	}
}
