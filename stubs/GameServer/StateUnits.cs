// Stand-in for the game server: the units' state beyond the basics (partners, dress-up, badges, skill exp), leader and helper, evolutions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Player
	{
		public string LeaderUnitId;

		public Item ItemOf(string type, int id) {
			return Items.FirstOrDefault(i => i.Type == type && i.Id == id);
		}

		// Adds count of the item, held from now on if it was not; the held item.
		public Item GiveItem(string type, int id, string name, Dictionary<string, object> parameters, int count) {
			var item = ItemOf(type, id);
			if (item == null) {
				item = new Item { Id = id, Type = type, Name = name, Params = parameters };
				Items.Add(item);
			}
			item.Count += count;
			return item;
		}

		// A new unit of the master at level 1, held from now on.
		public Unit GiveUnit(UnitMaster master) {
			var unit = new Unit {
				Id = Guid.NewGuid().ToString("N").Substring(0, 12), MasterId = master.Id, Level = 1, NextExp = 100,
				Hp = master.BaseHp, Atk = master.BaseAtk, SkillLevel = 1, CreatedAt = State.Now()
			};
			Units.Add(unit);
			return unit;
		}

		// Spends count of the item; false (nothing spent) when the player has fewer.
		public bool SpendItem(string type, int id, int count) {
			var item = ItemOf(type, id);
			if (count < 0 || (count > 0 && (item == null || item.Count < count))) {
				return false;
			}
			if (item != null) {
				item.Count -= count;
			}
			return true;
		}

		public bool InParty(string unitId) {
			return Parties.Any(p => p.LeaderId == unitId || p.MemberIds.Contains(unitId));
		}

		// Where each unit belongs: a party (1), another unit as its partner (2, with that unit's id), or nowhere (0).
		public Player MarkBelongings() {
			foreach (var unit in Units) {
				unit.BelongingIds = Units.Where(u => u.PartnerIds.Contains(unit.Id)).Select(u => u.Id).ToList();
				unit.Belonging = InParty(unit.Id) ? 1 : unit.BelongingIds.Count > 0 ? 2 : 0;
			}
			return this;
		}
	}

	public sealed partial class Unit
	{
		public bool NewBadge;
		public int AwakeCountByItem;
		public int UnlockPartnerCount;
		public int SkillExp;
		public int SkillTotalExp;
		public List<string> PartnerIds = new List<string>();
		public int Belonging;
		public List<string> BelongingIds = new List<string>();
		public Dressup Dressup;

		public int MaxLevel(UnitMaster master) {
			return master.MaxLevel + AwakeCount * 5;
		}

		// The exp to the next level, as the game reckons it: in proportion to the current level's.
		public static int NextExpFor(int level, int currentLevel, int currentNextExp) {
			if (level == currentLevel && currentNextExp > 0) {
				return currentNextExp;
			}
			if (currentLevel > 0 && currentNextExp > 0) {
				return Math.Max(1, currentNextExp * level / currentLevel);
			}
			return Math.Max(1, level) * 100;
		}

		// Adds exp to the level: the new level and the exp into it.
		public static int[] Grow(int level, int exp, int nextExp, int gained, int maxLevel) {
			int baseLevel = level, baseNext = nextExp;
			exp += gained;
			while (level < maxLevel && exp >= NextExpFor(level, baseLevel, baseNext)) {
				exp -= NextExpFor(level, baseLevel, baseNext);
				level++;
			}
			return new[] { level, level >= maxLevel ? 0 : exp, NextExpFor(level, baseLevel, baseNext) };
		}

		// Hp and attack from the level, in a line from the base values to the maximum ones.
		public void SetLevel(UnitMaster master, int level) {
			Level = level;
			var t = master.MaxLevel <= 1 ? 1f : Math.Min(1f, (float)(level - 1) / (master.MaxLevel - 1));
			Hp = (int)Math.Round(master.BaseHp + (master.MaxHp - master.BaseHp) * t);
			Atk = (int)Math.Round(master.BaseAtk + (master.MaxAtk - master.BaseAtk) * t);
		}
	}

	public sealed class Dressup
	{
		public int BackId;
		public int FaceId;
		public int HeadId;
		public int NeckId;
		public int SkinId;
		public int TailId;
	}

	public sealed partial class UnitMaster
	{
		public LeaderSkill LeaderSkill;
		public int MaxPartnerCount;
		public int StoryId;
		public List<int> EquipableTypes = new List<int>();
		public List<Evolution> Evolutions = new List<Evolution>();
		// An art's (species 2) effect on the guild-battle base it defends.
		public GuildBattleBaseEffect BaseEffect;
	}

	public sealed class LeaderSkill
	{
		public int Id;
		public string Name;
		public string Description;
		public int TargetId;
		public int TypeId;
		public Dictionary<string, object> BaseParamMap;
	}

	public sealed class Evolution
	{
		public int UnitId;
		public int Cost;
		public List<EvolutionItem> Items = new List<EvolutionItem>();
	}

	public sealed class EvolutionItem
	{
		public int Id;
		public int Count;
	}
}
