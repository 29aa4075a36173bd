/*
 * Parses one quest entry into its id and two typed lists, monsters and reward items. Each list
 * element is a nested dictionary handed to that element type's own FromHash. All three keys are
 * required, and an empty list on the wire yields an empty, non-null list.
 */
using System.Collections.Generic;
using System;

namespace API
{
	public class QuestInfoQuestResponse : Response
	{
		public QuestInfoQuestResponse() {}

		public List<QuestInfoMonsterResponse> Monsters { get; private set; }
		public int QuestId { get; private set; }
		public List<QuestInfoRewardItemResponse> RewardItems { get; private set; }

		public override void FromHash(Dictionary<string, System.Object> hash)
		{
			base.FromHash(hash);
			Monsters = new List<QuestInfoMonsterResponse>();
			foreach (var obj_Monsters in (List<System.Object>)hash["b"]) {
				QuestInfoMonsterResponse val_Monsters = new QuestInfoMonsterResponse();
				val_Monsters.FromHash((Dictionary<string, System.Object>)obj_Monsters);
				Monsters.Add(val_Monsters);
			}
			QuestId = (int)hash["c"];
			RewardItems = new List<QuestInfoRewardItemResponse>();
			foreach (var obj_RewardItems in (List<System.Object>)hash["d"]) {
				QuestInfoRewardItemResponse val_RewardItems = new QuestInfoRewardItemResponse();
				val_RewardItems.FromHash((Dictionary<string, System.Object>)obj_RewardItems);
				RewardItems.Add(val_RewardItems);
			}
		}
	}
}
