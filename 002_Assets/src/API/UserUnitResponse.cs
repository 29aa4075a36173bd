using System.Collections.Generic;

namespace API
{
    public class UserUnitResponse : Response
    {
        public List<UnitAbilityResponse> Abilities { get; private set; }
        public int Atk { get; private set; }
        public int AwakeCount { get; private set; }
        public int AwakeCountByItem { get; private set; }
        public List<object> BelongingIds { get; private set; }
        public int BelongingStatus { get; private set; }
        public int CreatedAt { get; private set; }
        public bool DisplayNewBadge { get; private set; }
        public UnitDressupResponse Dressup { get; private set; }
        public List<EvolutionMapResponse> EvolutionMaps { get; private set; }
        public int Exp { get; private set; }
        public bool Favorite { get; private set; }
        public int Hp { get; private set; }
        public string Id { get; private set; }
        public int Level { get; private set; }
        public UnitMasterDataResponse Master { get; private set; }
        public int MaxRegaliaCount { get; private set; }
        public int NextExp { get; private set; }
        public List<object> PartnerIds { get; private set; }
        public List<object> RegaliaIds { get; private set; }
        public List<RegaliaResponse> Regalias { get; private set; }
        public UnitActiveSkillResponse Skill { get; private set; }
        public int SkillExp { get; private set; }
        public int SkillLevel { get; private set; }
        public int SkillNextExp { get; private set; }
        public int SkillTotalExp { get; private set; }
        public int TotalExp { get; private set; }
        public int UnlockPartnerCount { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Abilities = new List<UnitAbilityResponse>();
            foreach (var item in (List<object>)hash["a"]) {
                var abilitiesItem = new UnitAbilityResponse();
                abilitiesItem.FromHash((Dictionary<string, object>)item);
                this.Abilities.Add(abilitiesItem);
            }
            this.Atk = (int)hash["b"];
            this.AwakeCount = (int)hash["c"];
            this.AwakeCountByItem = (int)hash["d"];
            this.BelongingIds = (List<object>)hash["e"];
            this.BelongingStatus = (int)hash["f"];
            this.CreatedAt = (int)hash["g"];
            this.DisplayNewBadge = (bool)hash["h"];
            if (hash.ContainsKey("i"))
            {
                this.Dressup = new UnitDressupResponse();
                this.Dressup.FromHash((Dictionary<string, object>)hash["i"]);
            }
            this.EvolutionMaps = new List<EvolutionMapResponse>();
            foreach (var item in (List<object>)hash["j"]) {
                var evolutionMapsItem = new EvolutionMapResponse();
                evolutionMapsItem.FromHash((Dictionary<string, object>)item);
                this.EvolutionMaps.Add(evolutionMapsItem);
            }
            this.Exp = (int)hash["k"];
            this.Favorite = (bool)hash["l"];
            this.Hp = (int)hash["m"];
            this.Id = (string)hash["n"];
            this.Level = (int)hash["o"];
            this.Master = new UnitMasterDataResponse();
            this.Master.FromHash((Dictionary<string, object>)hash["p"]);
            this.MaxRegaliaCount = (int)hash["q"];
            this.NextExp = (int)hash["r"];
            this.PartnerIds = (List<object>)hash["s"];
            if (hash.ContainsKey("t"))
            {
                this.RegaliaIds = (List<object>)hash["t"];
            }
            if (hash.ContainsKey("u"))
            {
                this.Regalias = new List<RegaliaResponse>();
                foreach (var item in (List<object>)hash["u"]) {
                    var regaliasItem = new RegaliaResponse();
                    regaliasItem.FromHash((Dictionary<string, object>)item);
                    this.Regalias.Add(regaliasItem);
                }
            }
            if (hash.ContainsKey("v"))
            {
                this.Skill = new UnitActiveSkillResponse();
                this.Skill.FromHash((Dictionary<string, object>)hash["v"]);
            }
            this.SkillExp = (int)hash["w"];
            this.SkillLevel = (int)hash["x"];
            this.SkillNextExp = (int)hash["y"];
            this.SkillTotalExp = (int)hash["z"];
            this.TotalExp = (int)hash["aa"];
            this.UnlockPartnerCount = (int)hash["ab"];
        }
    }
}
