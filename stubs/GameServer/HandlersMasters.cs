// Stand-in for the game's asset host: the master tables (masters/<name>: a JSON object of id -> text) built from the seed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	static partial class Handlers
	{
		// Each table's rows: the id and the description of each seeded mission, unit, leader skill, ability, gacha, monster and area condition.
		static readonly Dictionary<string, Func<Seed, IEnumerable<(int Id, string Text)>>> Masters = new Dictionary<string, Func<Seed, IEnumerable<(int, string)>>> {
			{ "masters/mission_description", seed => seed.Missions.Select(m => (m.Id, m.Description)) },
			{ "masters/unit_description", seed => seed.UnitMasters.Select(u => (u.Id, u.Description)) },
			{ "masters/leader_skill_description", seed => seed.UnitMasters.Where(u => u.LeaderSkill != null).Select(u => (u.LeaderSkill.Id, u.LeaderSkill.Description)) },
			{ "masters/ability_description", seed => seed.UnitMasters.SelectMany(u => u.Abilities).Select(a => (a.Id, a.Description)) },
			{ "masters/gacha_description", seed => seed.Gachas.Concat(seed.TicketGachas).Select(g => (g.Id, g.Description)) },
			{ "masters/monster_description", seed => seed.Monsters.Select(m => (m.Id, m.Description)) },
			{ "masters/play_area_condition_description", seed => seed.Accounts.Select(a => a.Player).Append(seed.NewPlayer).SelectMany(p => p.Areas)
				.Where(a => a.PlayCondition != null).Select(a => (a.Id, a.PlayCondition.Description)) },
		};

		// The table at the path (null for another path).
		public static string MasterTable(Seed seed, string path) {
			Func<Seed, IEnumerable<(int Id, string Text)>> rows;
			if (!Masters.TryGetValue(path, out rows)) {
				return null;
			}
			var table = new Dictionary<string, string>();
			foreach (var row in rows(seed)) {
				table[row.Id.ToString()] = row.Text ?? string.Empty;
			}
			return JsonSerializer.Serialize(table);
		}
	}
}
