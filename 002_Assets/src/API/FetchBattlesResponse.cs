/*
 * Unpacks the fetch_battles reply from a string-keyed dictionary into typed properties, in one
 * FromHash pass that starts by handing the same hash to the base class. Scalars are unboxed
 * directly. Nested dictionaries become child response objects, and lists of dictionaries become
 * lists of them. Only key e is optional; every other key must be present or the dictionary indexer
 * throws KeyNotFoundException.
 */
using System.Collections.Generic;


namespace API
{
	public class FetchBattlesResponse:Response
	{
		public FetchBattlesResponse()
		{
		}
		public int BattleFinishedAt { get; private set; }
		public string BattleId { get; private set; }
		public int BattleRestSeconds { get; private set; }
		public List<FetchBattleLogResponse> ChatLogs { get; private set; }
		public FetchBattleEffectsResponse Effects { get; private set; }
		public FetchBattleDefLevelResponse EnemyDefLevel { get; private set; }
		public FetchBattleGpResponse EnemyGp { get; private set; }
		public FetchBattleFeverResponse Fever { get; private set; }
		public List<FetchBattleGuildAbilitiyResponse> GuildAbilities { get; private set; }
		public int LastRequestAt { get; private set; }
		public int NecessityBp { get; private set; }
		public FetchBattleDefLevelResponse SelfDefLevel { get; private set; }
		public FetchBattleGpResponse SelfGp { get; private set; }
		public List<FetchBattleLogResponse> SystemLogs { get; private set; }
		public FetchBattleUserAbilityResponse UserAbility { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// Each cast unboxes, so the stored value must be exactly a boxed int; a long or double
			// here throws InvalidCastException.
			BattleFinishedAt = (int)hash["a"];
			BattleId = (string)hash["b"];
			BattleRestSeconds = (int)hash["c"];
			// The lists are created fresh on every call, so a second FromHash replaces earlier
			// entries rather than appending, and an empty list under d gives an empty ChatLogs.
			ChatLogs = new List<FetchBattleLogResponse>();
			foreach (var chatLog in (List<object>)hash["d"])
			{
				var instance = new FetchBattleLogResponse();
				instance.FromHash((Dictionary<string, object>)chatLog);
				ChatLogs.Add(instance);
			}
			// When e is absent, Effects is not assigned, so it stays null or keeps a value from an
			// earlier call; readers must check it.
			if (hash.ContainsKey("e"))
			{
				Effects = new FetchBattleEffectsResponse();
				Effects.FromHash((Dictionary<string, object>)hash["e"]);
			}
			EnemyDefLevel = new FetchBattleDefLevelResponse();
			EnemyDefLevel.FromHash((Dictionary<string, object>)hash["f"]);
			EnemyGp = new FetchBattleGpResponse();
			EnemyGp.FromHash((Dictionary<string, object>)hash["g"]);
			Fever = new FetchBattleFeverResponse();
			Fever.FromHash((Dictionary<string, object>)hash["h"]);
			GuildAbilities = new List<FetchBattleGuildAbilitiyResponse>();
			foreach (var guildAbilitie in (List<object>)hash["i"])
			{
				var instance = new FetchBattleGuildAbilitiyResponse();
				instance.FromHash((Dictionary<string, object>)guildAbilitie);
				GuildAbilities.Add(instance);
			}
			LastRequestAt = (int)hash["j"];
			NecessityBp = (int)hash["k"];
			SelfDefLevel = new FetchBattleDefLevelResponse();
			SelfDefLevel.FromHash((Dictionary<string, object>)hash["l"]);
			SelfGp = new FetchBattleGpResponse();
			SelfGp.FromHash((Dictionary<string, object>)hash["m"]);
			SystemLogs = new List<FetchBattleLogResponse>();
			// System logs use the same element type as chat logs; the two lists differ only by
			// their key, n versus d.
			foreach (var systemLog in (List<object>)hash["n"])
			{
				var instance = new FetchBattleLogResponse();
				instance.FromHash((Dictionary<string, object>)systemLog);
				SystemLogs.Add(instance);
			}
			UserAbility = new FetchBattleUserAbilityResponse();
			UserAbility.FromHash((Dictionary<string, object>)hash["o"]);
		}
	}
}
