/*
 * Reads a quest's fixed data (cost, difficulty type, id, stage id and wave count) as five required
 * integers under keys "a" to "e". Each value must be boxed as int.
 */
using System.Collections.Generic;
using System;

namespace API
{
	public class QuestMasterDataResponse : Response
	{
		public QuestMasterDataResponse() {}

		public int Cost { get; private set; }
		public int DifficultTypeId { get; private set; }
		public int Id { get; private set; }
		public int StageId { get; private set; }
		public int WaveCount { get; private set; }

		public override void FromHash(Dictionary<string, System.Object> hash)
		{
			base.FromHash(hash);
			Cost = (int)hash["a"];
			DifficultTypeId = (int)hash["b"];
			Id = (int)hash["c"];
			StageId = (int)hash["d"];
			WaveCount = (int)hash["e"];
		}
	}
}
