/*
 * Parses a quest score summary: best and total points, an event id, a rank string, a ranking point
 * object and three bonus lists, with each element built by its own response type. Every key except
 * "e" is required. ScoreBonuses is built only when "e" exists and is otherwise null, while
 * BasicBonuses and SpecialBonuses are always non-null after a successful parse.
 */
using System.Collections.Generic;
using System;

namespace API
{
	public class QuestScoreResponse : Response
	{
		public QuestScoreResponse() {}

		public List<QuestScoreBasicBonusResponse> BasicBonuses { get; private set; }
		public int BestPoint { get; private set; }
		public int EventId { get; private set; }
		public RankingPointResponse RankingPoint { get; private set; }
		public List<ScoreAchievementBonusResponse> ScoreBonuses { get; private set; }
		public string ScoreRank { get; private set; }
		public List<QuestScoreSpecialBonusResponse> SpecialBonuses { get; private set; }
		public int TotalPoint { get; private set; }

		public override void FromHash(Dictionary<string, System.Object> hash)
		{
			base.FromHash(hash);
			BasicBonuses = new List<QuestScoreBasicBonusResponse>();
			foreach (var obj_BasicBonuses in (List<System.Object>)hash["a"]) {
				QuestScoreBasicBonusResponse val_BasicBonuses = new QuestScoreBasicBonusResponse();
				val_BasicBonuses.FromHash((Dictionary<string, System.Object>)obj_BasicBonuses);
				BasicBonuses.Add(val_BasicBonuses);
			}
			BestPoint = (int)hash["b"];
			EventId = (int)hash["c"];
			RankingPoint = new RankingPointResponse();
			// The nested dictionary under "d" is required, and RankingPointResponse parses it with
			// keys of its own.
			RankingPoint.FromHash((Dictionary<string, System.Object>)hash["d"]);
			if (hash.ContainsKey("e")) {
				ScoreBonuses = new List<ScoreAchievementBonusResponse>();
				foreach (var obj_ScoreBonuses in (List<System.Object>)hash["e"]) {
					ScoreAchievementBonusResponse val_ScoreBonuses = new ScoreAchievementBonusResponse();
					val_ScoreBonuses.FromHash((Dictionary<string, System.Object>)obj_ScoreBonuses);
					ScoreBonuses.Add(val_ScoreBonuses);
				}
			}
			// ScoreRank is a string cast, so a null value passes through as null, while a
			// non-string value throws.
			ScoreRank = (string)hash["f"];
			SpecialBonuses = new List<QuestScoreSpecialBonusResponse>();
			foreach (var obj_SpecialBonuses in (List<System.Object>)hash["g"]) {
				QuestScoreSpecialBonusResponse val_SpecialBonuses = new QuestScoreSpecialBonusResponse();
				val_SpecialBonuses.FromHash((Dictionary<string, System.Object>)obj_SpecialBonuses);
				SpecialBonuses.Add(val_SpecialBonuses);
			}
			TotalPoint = (int)hash["h"];
		}
	}
}
