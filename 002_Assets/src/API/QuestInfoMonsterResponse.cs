/*
 * Reads one monster entry of a quest info list: a boss flag under "b" and monster master data
 * parsed from the nested dictionary under "a". Both keys are required.
 */
using System.Collections.Generic;
using System;

namespace API
{
	public class QuestInfoMonsterResponse : Response
	{
		public QuestInfoMonsterResponse() {}

		public bool IsBoss { get; private set; }
		public MonsterMasterDataResponse MonsterMaster { get; private set; }

		public override void FromHash(Dictionary<string, System.Object> hash)
		{
			base.FromHash(hash);
			IsBoss = (bool)hash["b"];
			MonsterMaster = new MonsterMasterDataResponse();
			MonsterMaster.FromHash((Dictionary<string, System.Object>)hash["a"]);
		}
	}
}
