/*
 * Parses a stage id and a list of per-quest entries, each built by QuestInfoQuestResponse, which
 * in turn parses its monsters and reward items. Both keys "a" and "b" are required.
 */
using System.Collections.Generic;
using System;

namespace API
{
	public class QuestInfosResponse : Response
	{
		public QuestInfosResponse() {}

		public List<QuestInfoQuestResponse> QuestInfos { get; private set; }
		public int StageId { get; private set; }

		public override void FromHash(Dictionary<string, System.Object> hash)
		{
			base.FromHash(hash);
			QuestInfos = new List<QuestInfoQuestResponse>();
			foreach (var obj_QuestInfos in (List<System.Object>)hash["a"]) {
				QuestInfoQuestResponse val_QuestInfos = new QuestInfoQuestResponse();
				val_QuestInfos.FromHash((Dictionary<string, System.Object>)obj_QuestInfos);
				QuestInfos.Add(val_QuestInfos);
			}
			StageId = (int)hash["b"];
		}
	}
}
