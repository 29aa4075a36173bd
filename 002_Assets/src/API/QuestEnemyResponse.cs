/*
 * Turns one enemy entry of a decoded server hash into typed battle stats. Each value is read by
 * its short key. A nested MonsterMasterDataResponse and a list of MonsterMotionResponse are built
 * from sub-dictionaries. Every key read here is required: a missing key throws
 * KeyNotFoundException, and a value boxed as another type throws InvalidCastException, which
 * leaves the object partly filled.
 */
using System.Collections.Generic;
using System;

namespace API
{
	public class QuestEnemyResponse : Response
	{
		public QuestEnemyResponse() {}

		public Dictionary<string, System.Object> Ai { get; private set; }
		public int Atk { get; private set; }
		public float DfRate { get; private set; }
		public int GroupId { get; private set; }
		public int Hp { get; private set; }
		public int Id { get; private set; }
		public bool IsShowRareEffect { get; private set; }
		public bool IsStageBoss { get; private set; }
		public MonsterMasterDataResponse Master { get; private set; }
		public int MaxSp { get; private set; }
		public List<MonsterMotionResponse> Motions { get; private set; }
		public int PositionId { get; private set; }
		public int Sp { get; private set; }
		public int Speed { get; private set; }

		public override void FromHash(Dictionary<string, System.Object> hash)
		{
			base.FromHash(hash);
			// The cast keeps the incoming dictionary object itself, not a copy, so later changes
			// to that nested dictionary show through Ai.
			Ai = (Dictionary<string, System.Object>)hash["b"];
			Atk = (int)hash["c"];
			// Unboxing needs a boxed float here; a boxed double or int throws.
			DfRate = (float)hash["d"];
			GroupId = (int)hash["e"];
			Hp = (int)hash["f"];
			Id = (int)hash["g"];
			IsShowRareEffect = (bool)hash["h"];
			IsStageBoss = (bool)hash["i"];
			Master = new MonsterMasterDataResponse();
			Master.FromHash((Dictionary<string, System.Object>)hash["j"]);
			MaxSp = (int)hash["n"];
			Motions = new List<MonsterMotionResponse>();
			foreach (var obj_Motions in (List<System.Object>)hash["o"]) {
				MonsterMotionResponse val_Motions = new MonsterMotionResponse();
				val_Motions.FromHash((Dictionary<string, System.Object>)obj_Motions);
				Motions.Add(val_Motions);
			}
			// Properties are matched by letter key, not by their order: PositionId, Sp and Speed
			// come from "k" to "m", after MaxSp at "n" and Motions at "o".
			PositionId = (int)hash["k"];
			Sp = (int)hash["l"];
			Speed = (int)hash["m"];
		}
	}
}
