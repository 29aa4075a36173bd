/*
 * Builds one battle wave from server data. Create orders the wave's enemy entries by PositionId,
 * drops any whose Id is absent from enemyMap, turns the rest into BattleMonsterUnits, and the
 * constructor gives each unit an id based on its party index and the wave index.
 */
using System.Collections.Generic;
using System.Linq;

public class Wave
{
	private API.WaveResponse response;

	public BattleParty MonsterParty { get; private set; }

	public WaveType Type
	{
		get
		{
			return (WaveType)response.Type;
		}
	}

	public List<API.SimpleMessageParagraphResponse> BeforeStory
	{
		get
		{
			return response.BeforeStory;
		}
	}

	public Wave(int waveIndex, BattleParty party, API.WaveResponse response)
	{
		this.response = response;
		MonsterParty = party;
		for (int i = 0; i < party.Count; i++)
		{
			BattleUnit battleUnit = party.Units[i];
			// The index is the position in the built party, so an enemy dropped in Create shifts
			// later units' indices down by one.
			battleUnit.GenerateUniqueId(i, waveIndex);
		}
	}

	public static Wave Create(int waveIndex, API.WaveResponse response, Dictionary<int, API.QuestEnemyResponse> enemyMap, List<API.DropItemResponse> dropItems)
	{
		BattleParty battleParty = new BattleParty();
		IOrderedEnumerable<API.WaveEnemyInfoResponse> source = response.WaveEnemyInfos.OrderBy((API.WaveEnemyInfoResponse enemyInfo) => enemyInfo.PositionId);
		foreach (API.WaveEnemyInfoResponse item in source)
		{
			int id = item.Id;
			if (enemyMap.ContainsKey(id))
			{
				BattleMonsterUnit unit = BattleMonsterUnit.Create(enemyMap[id], item, dropItems);
				battleParty.Add(unit);
			}
		}
		return new Wave(waveIndex, battleParty, response);
	}
}
