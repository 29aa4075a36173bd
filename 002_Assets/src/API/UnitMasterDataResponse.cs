using System.Collections.Generic;

namespace API
{
    public class UnitMasterDataResponse : Response
    {
        public List<AbilityResponse> Abilities { get; private set; }
        public UnitActiveSkillResponse ActiveSkill { get; private set; }
        public int AddSellPrice { get; private set; }
        public int AlbumIndex { get; private set; }
        public int AtkRange { get; private set; }
        public List<object> AtkRates { get; private set; }
        public int AtkReach { get; private set; }
        public int AttributeId { get; private set; }
        public int AwakeLimit { get; private set; }
        public int BaseAtk { get; private set; }
        public GuildBattleBaseEffectResponse BaseEffect { get; private set; }
        public int BaseHp { get; private set; }
        public List<object> EquipableTypes { get; private set; }
        public int GroupId { get; private set; }
        public int Id { get; private set; }
        public string Kana { get; private set; }
        public LeaderSkillResponse LeaderSkill { get; private set; }
        public int MaxAtk { get; private set; }
        public int MaxHp { get; private set; }
        public int MaxLevel { get; private set; }
        public int MaxPartnerCount { get; private set; }
        public string Name { get; private set; }
        public int PartnerAbilityId { get; private set; }
        public int RarityId { get; private set; }
        public int RealmId { get; private set; }
        public bool Sellable { get; private set; }
        public int SeriesId { get; private set; }
        public int SpeciesId { get; private set; }
        public int Speed { get; private set; }
        public int StoryId { get; private set; }
        public int TypeId { get; private set; }
        public List<object> UseEffectNames { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Abilities = new List<AbilityResponse>();
            foreach (var item in (List<object>)hash["a"]) {
                var abilitiesItem = new AbilityResponse();
                abilitiesItem.FromHash((Dictionary<string, object>)item);
                this.Abilities.Add(abilitiesItem);
            }
            if (hash.ContainsKey("b"))
            {
                this.ActiveSkill = new UnitActiveSkillResponse();
                this.ActiveSkill.FromHash((Dictionary<string, object>)hash["b"]);
            }
            this.AddSellPrice = (int)hash["c"];
            this.AlbumIndex = (int)hash["d"];
            this.AtkRange = (int)hash["e"];
            this.AtkRates = (List<object>)hash["f"];
            this.AtkReach = (int)hash["g"];
            this.AttributeId = (int)hash["h"];
            this.AwakeLimit = (int)hash["i"];
            this.BaseAtk = (int)hash["j"];
            if (hash.ContainsKey("k"))
            {
                this.BaseEffect = new GuildBattleBaseEffectResponse();
                this.BaseEffect.FromHash((Dictionary<string, object>)hash["k"]);
            }
            this.BaseHp = (int)hash["l"];
            this.EquipableTypes = (List<object>)hash["m"];
            this.GroupId = (int)hash["n"];
            this.Id = (int)hash["o"];
            this.Kana = (string)hash["p"];
            if (hash.ContainsKey("q"))
            {
                this.LeaderSkill = new LeaderSkillResponse();
                this.LeaderSkill.FromHash((Dictionary<string, object>)hash["q"]);
            }
            this.MaxAtk = (int)hash["r"];
            this.MaxHp = (int)hash["s"];
            this.MaxLevel = (int)hash["t"];
            this.MaxPartnerCount = (int)hash["u"];
            this.Name = (string)hash["v"];
            this.PartnerAbilityId = (int)hash["w"];
            this.RarityId = (int)hash["x"];
            this.RealmId = (int)hash["y"];
            this.Sellable = (bool)hash["z"];
            this.SeriesId = (int)hash["aa"];
            this.SpeciesId = (int)hash["ab"];
            this.Speed = (int)hash["ac"];
            this.StoryId = (int)hash["ad"];
            this.TypeId = (int)hash["ae"];
            this.UseEffectNames = (List<object>)hash["af"];
        }
    }
}
