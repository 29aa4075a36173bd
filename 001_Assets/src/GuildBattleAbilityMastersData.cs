using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ギルドバトル効果マスター一覧
/// </summary>
public class GuildBattleAbilityMastersData {
	/// <summary>
	/// Initializes a new instance of the <see cref="GuildBattleAbilityMastersData"/> class.
	/// </summary>
	public GuildBattleAbilityMastersData() {
	}
	
	/// <summary>
	/// ギルドバトル効果マスター
	/// </summary>
	/// <value>The ability master list.</value>
	public List<GuildBattleAbilityMasterData> AbilityMasterList {
		get; private set;
	}

	// マスターがキャッシュされているか
	public bool IsCachedAbilityMaster {
		// Needs Prepare first, because the list is null before it. An update with no abilities
		// makes this false again.
		get{ return AbilityMasterList.Count > 0; }
	}
	
	/// <summary>
	/// Prepare this instance.
	/// </summary>
	public void Prepare() {
		// Keeps an existing list, so a repeated Prepare does not drop masters already cached.
		if(AbilityMasterList == null) {
			AbilityMasterList = new List<GuildBattleAbilityMasterData> ();
		}
	}

	// 情報の更新
	public void UpdateFromResponse(API.GuildBattleAbilityItemsResponse response) {

		// The whole list is replaced on each update, not merged.
		AbilityMasterList.Clear ();

		var limit = response.GuildAbilities.Count;
		for(int i=0; i<limit; ++i) {

			var data = new GuildBattleAbilityMasterData ();
			data.Prepare ();
			data.UpdateFromResponse (response.GuildAbilities [i]);
			AbilityMasterList.Add (data);
		}
	}

	// ID指定でマスターを取得する
	public GuildBattleAbilityMasterData GetMaster(int id) {
		// Linear search. The first match wins when ids repeat, and null is returned when none
		// match.
		for(int i=0; i<AbilityMasterList.Count; ++i) {
			GuildBattleAbilityMasterData master = AbilityMasterList [i];
			if (master.Id == id) {
				return master;
			}
		}
		return null;
	}
}
