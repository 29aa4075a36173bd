using System.Collections.Generic;

namespace API
{
    public class EvolutionUnitResponse : Response
    {
        public UserUnitResponse EvolutionUnit { get; private set; }
        public UserUnitResponse HelperUnit { get; private set; }
        public UserUnitResponse LeaderUnit { get; private set; }
        public List<PartyResponse> Parties { get; private set; }
        public UserUnitResponse RemainAwakeUserUnit { get; private set; }
        public List<PresentResponse> Rewards { get; private set; }
        public List<RegaliaResponse> UpdateRegalias { get; private set; }
        public List<UpdateInfoResponse> Updates { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.EvolutionUnit = new UserUnitResponse();
            this.EvolutionUnit.FromHash((Dictionary<string, object>)hash["a"]);
            if (hash.ContainsKey("b"))
            {
                this.HelperUnit = new UserUnitResponse();
                this.HelperUnit.FromHash((Dictionary<string, object>)hash["b"]);
            }
            if (hash.ContainsKey("c"))
            {
                this.LeaderUnit = new UserUnitResponse();
                this.LeaderUnit.FromHash((Dictionary<string, object>)hash["c"]);
            }
            this.Parties = new List<PartyResponse>();
            foreach (var item in (List<object>)hash["d"]) {
                var partiesItem = new PartyResponse();
                partiesItem.FromHash((Dictionary<string, object>)item);
                this.Parties.Add(partiesItem);
            }
            if (hash.ContainsKey("e"))
            {
                this.RemainAwakeUserUnit = new UserUnitResponse();
                this.RemainAwakeUserUnit.FromHash((Dictionary<string, object>)hash["e"]);
            }
            if (hash.ContainsKey("f"))
            {
                this.Rewards = new List<PresentResponse>();
                foreach (var item in (List<object>)hash["f"]) {
                    var rewardsItem = new PresentResponse();
                    rewardsItem.FromHash((Dictionary<string, object>)item);
                    this.Rewards.Add(rewardsItem);
                }
            }
            this.UpdateRegalias = new List<RegaliaResponse>();
            foreach (var item in (List<object>)hash["g"]) {
                var updateRegaliasItem = new RegaliaResponse();
                updateRegaliasItem.FromHash((Dictionary<string, object>)item);
                this.UpdateRegalias.Add(updateRegaliasItem);
            }
            this.Updates = new List<UpdateInfoResponse>();
            foreach (var item in (List<object>)hash["h"]) {
                var updatesItem = new UpdateInfoResponse();
                updatesItem.FromHash((Dictionary<string, object>)item);
                this.Updates.Add(updatesItem);
            }
        }
    }
}
