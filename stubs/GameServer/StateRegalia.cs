// Stand-in for the game server: regalias (equipment), their masters, and the slots units equip them in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Seed
	{
		public List<RegaliaMaster> RegaliaMasters;

		public RegaliaMaster RegaliaMaster(int id) {
			return RegaliaMasters.First(m => m.Id == id);
		}
	}

	public sealed partial class Player
	{
		// The regalias no unit wears; worn ones sit in their unit's slots.
		public List<Regalia> Regalias = new List<Regalia>();

		public IEnumerable<Regalia> AllRegalias {
			get { return Regalias.Concat(Units.SelectMany(u => u.RegaliaSlots.Where(r => r != null))); }
		}

		public Unit Wearer(Regalia regalia) {
			return Units.FirstOrDefault(u => u.RegaliaSlots.Contains(regalia));
		}
	}

	public sealed partial class Unit
	{
		// One entry per unlocked slot, null where nothing is worn.
		public List<Regalia> RegaliaSlots = new List<Regalia>();
	}

	public sealed class RegaliaMaster
	{
		public int Id;
		public string Name;
		public string Description;
		public int RarityId;
		public int SeriesId;
		public int TypeId;
		public int MaxLevel;
		public List<int> NextExps = new List<int>();
		public int CompositeExp;
		public int CompositeCost;
		public int SellPrice;
		public List<RegaliaEffect> Effects = new List<RegaliaEffect>();

		public int NextExp(int level) {
			return level - 1 < NextExps.Count ? NextExps[level - 1] : 0;
		}
	}

	public sealed class RegaliaEffect
	{
		public string Format;
		public int ParamId;
		public Dictionary<string, object> Params;
	}

	public sealed class Regalia
	{
		public string Id;
		public int MasterId;
		public int Level = 1;
		public int Exp;
		public int TotalExp;
		public int QualityId = 1;
		public int EvolutionCount;
		public bool Favorite;
		public bool NewBadge;
		public int CreatedAt;

		// Adds exp: levels rise while the exp covers the next level, up to the master's maximum.
		public void Grow(RegaliaMaster master, int exp) {
			TotalExp += exp;
			Exp += exp;
			while (Level < master.MaxLevel && Exp >= master.NextExp(Level)) {
				Exp -= master.NextExp(Level);
				Level++;
			}
			if (Level >= master.MaxLevel) {
				Exp = 0;
			}
		}
	}
}
