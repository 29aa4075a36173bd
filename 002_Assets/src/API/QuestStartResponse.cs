/*
 * Parses the setup for a quest: enemies, waves, drop items, ailments, multiplayer users, battle
 * regulation, optional configuration, stage and story, plus the session id. The required lists are
 * always rebuilt and are non-null after a successful parse. BattleConfiguration under "m",
 * BattleStage under "n" and Story under "i" are read only when present and stay null otherwise.
 * Each nested entry goes through its type's FromHash, so an enemy entry is parsed fully by
 * QuestEnemyResponse, including its motions and master data.
 */
using System.Collections.Generic;
using System;

namespace API
{
	public class QuestStartResponse : Response
	{
		public QuestStartResponse() {}

		public List<AilmentResponse> Ailments { get; private set; }
		public BattleConfigurationResponse BattleConfiguration { get; private set; }
		public BattleRegulationResponse BattleRegulation { get; private set; }
		public BattleStageResponse BattleStage { get; private set; }
		public List<DropItemResponse> DropItems { get; private set; }
		public List<QuestEnemyResponse> Enemies { get; private set; }
		public int FeverMode { get; private set; }
		public int HelpedAt { get; private set; }
		public List<MultiUserResponse> MultiUsers { get; private set; }
		public string QuestSessionId { get; private set; }
		public StoryResponse Story { get; private set; }
		public List<UpdateInfoResponse> Updates { get; private set; }
		public List<WaveResponse> Waves { get; private set; }

		public override void FromHash(Dictionary<string, System.Object> hash)
		{
			base.FromHash(hash);
			Ailments = new List<AilmentResponse>();
			foreach (var obj_Ailments in (List<System.Object>)hash["a"]) {
				AilmentResponse val_Ailments = new AilmentResponse();
				val_Ailments.FromHash((Dictionary<string, System.Object>)obj_Ailments);
				Ailments.Add(val_Ailments);
			}
			if (hash.ContainsKey("m")) {
				BattleConfiguration = new BattleConfigurationResponse();
				BattleConfiguration.FromHash((Dictionary<string, System.Object>)hash["m"]);
			}
			BattleRegulation = new BattleRegulationResponse();
			// BattleRegulation is required even though the configuration and stage around it are
			// optional; a missing "l" throws.
			BattleRegulation.FromHash((Dictionary<string, System.Object>)hash["l"]);
			if (hash.ContainsKey("n")) {
				BattleStage = new BattleStageResponse();
				BattleStage.FromHash((Dictionary<string, System.Object>)hash["n"]);
			}
			DropItems = new List<DropItemResponse>();
			foreach (var obj_DropItems in (List<System.Object>)hash["b"]) {
				DropItemResponse val_DropItems = new DropItemResponse();
				val_DropItems.FromHash((Dictionary<string, System.Object>)obj_DropItems);
				DropItems.Add(val_DropItems);
			}
			Enemies = new List<QuestEnemyResponse>();
			// Each enemy dictionary must carry every key QuestEnemyResponse reads, so one
			// incomplete enemy aborts the whole parse.
			foreach (var obj_Enemies in (List<System.Object>)hash["c"]) {
				QuestEnemyResponse val_Enemies = new QuestEnemyResponse();
				val_Enemies.FromHash((Dictionary<string, System.Object>)obj_Enemies);
				Enemies.Add(val_Enemies);
			}
			FeverMode = (int)hash["d"];
			HelpedAt = (int)hash["e"];
			MultiUsers = new List<MultiUserResponse>();
			foreach (var obj_MultiUsers in (List<System.Object>)hash["f"]) {
				MultiUserResponse val_MultiUsers = new MultiUserResponse();
				val_MultiUsers.FromHash((Dictionary<string, System.Object>)obj_MultiUsers);
				MultiUsers.Add(val_MultiUsers);
			}
			// The keys jump from "f" to "h" here. The session id is read from "h" as a string and
			// is null if the server sends null.
			QuestSessionId = (string)hash["h"];
			if (hash.ContainsKey("i")) {
				Story = new StoryResponse();
				Story.FromHash((Dictionary<string, System.Object>)hash["i"]);
			}
			Updates = new List<UpdateInfoResponse>();
			foreach (var obj_Updates in (List<System.Object>)hash["j"]) {
				UpdateInfoResponse val_Updates = new UpdateInfoResponse();
				val_Updates.FromHash((Dictionary<string, System.Object>)obj_Updates);
				Updates.Add(val_Updates);
			}
			// Waves is read last, so a bad wave entry throws after every other property has been
			// set.
			Waves = new List<WaveResponse>();
			foreach (var obj_Waves in (List<System.Object>)hash["k"]) {
				WaveResponse val_Waves = new WaveResponse();
				val_Waves.FromHash((Dictionary<string, System.Object>)obj_Waves);
				Waves.Add(val_Waves);
			}
		}
	}
}
