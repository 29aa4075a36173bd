using System.Collections.Generic;

namespace API
{
    public class FetchBattleEffectsResponse : Response
    {
        public bool Fever { get; private set; }
        public bool Finished { get; private set; }
        public bool FullFinishedEffect { get; private set; }
        public List<FetchBattleMemberAbilityResponse> MemberAbilities { get; private set; }
        public List<FetchBattleMemberAttackResponse> MemberAttacks { get; private set; }
        public FetchBattleOccupationBonusResponse OccupationBonuses { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Fever = (bool)hash["a"];
            this.Finished = (bool)hash["b"];
            this.FullFinishedEffect = (bool)hash["c"];
            if (hash.ContainsKey("d"))
            {
                this.MemberAbilities = new List<FetchBattleMemberAbilityResponse>();
                foreach (var item in (List<object>)hash["d"]) {
                    var memberAbilitiesItem = new FetchBattleMemberAbilityResponse();
                    memberAbilitiesItem.FromHash((Dictionary<string, object>)item);
                    this.MemberAbilities.Add(memberAbilitiesItem);
                }
            }
            if (hash.ContainsKey("e"))
            {
                this.MemberAttacks = new List<FetchBattleMemberAttackResponse>();
                foreach (var item in (List<object>)hash["e"]) {
                    var memberAttacksItem = new FetchBattleMemberAttackResponse();
                    memberAttacksItem.FromHash((Dictionary<string, object>)item);
                    this.MemberAttacks.Add(memberAttacksItem);
                }
            }
            if (hash.ContainsKey("f"))
            {
                this.OccupationBonuses = new FetchBattleOccupationBonusResponse();
                this.OccupationBonuses.FromHash((Dictionary<string, object>)hash["f"]);
            }
        }
    }
}
