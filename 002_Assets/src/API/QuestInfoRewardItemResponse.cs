/*
 * Reads one reward entry: the item's master data from the nested dictionary under "a" and a
 * quality type id under "b". Both keys are required.
 */
using System.Collections.Generic;
using System;

namespace API
{
	public class QuestInfoRewardItemResponse : Response
	{
		public QuestInfoRewardItemResponse() {}

		public ItemMasterResponse ItemMaster { get; private set; }
		public int QualityTypeId { get; private set; }

		public override void FromHash(Dictionary<string, System.Object> hash)
		{
			base.FromHash(hash);
			ItemMaster = new ItemMasterResponse();
			ItemMaster.FromHash((Dictionary<string, System.Object>)hash["a"]);
			QualityTypeId = (int)hash["b"];
		}
	}
}
