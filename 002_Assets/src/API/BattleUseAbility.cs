/*
 * Calls the "battle_use_ability" endpoint with no parameters and parses the reply into the member
 * ability effect, a list of guild ability results and the user ability result. All three keys are
 * required, and each child response reads its own nested dictionary.
 */
using System.Collections.Generic;

namespace API {
    public class BattleUseAbilityRequest: Request {
        public override System.Collections.Generic.Dictionary<string, object> ToHash()
        {
            var ret = new System.Collections.Generic.Dictionary<string, object>();
            return ret;
        }

        public BattleUseAbilityRequest() {
            Endpoint = "battle_use_ability";
        }
    }
    public class BattleUseAbilityResponse: Response {
        // response
        public FetchBattleMemberAbilityResponse AbilityEffect { get; private set; }
        public List<FetchBattleGuildAbilitiyResponse> GuildAbilities { get; private set; }
        public FetchBattleUserAbilityResponse UserAbility { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            AbilityEffect = new FetchBattleMemberAbilityResponse();
            AbilityEffect.FromHash((Dictionary<string, object>)hash["a"]);
            GuildAbilities = new List<FetchBattleGuildAbilitiyResponse>();
            // An empty list under "b" gives an empty GuildAbilities list; a missing key or a
            // non-dictionary element throws.
            foreach (var item in ((List<object>)hash["b"])) {
                var tmpGuildAbilities = new FetchBattleGuildAbilitiyResponse();
                tmpGuildAbilities.FromHash((Dictionary<string, object>)item);
                GuildAbilities.Add(tmpGuildAbilities);
            }
            UserAbility = new FetchBattleUserAbilityResponse();
            UserAbility.FromHash((Dictionary<string, object>)hash["c"]);
        }
    }
}
