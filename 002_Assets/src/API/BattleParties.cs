/*
 * Calls the "battle_parties" endpoint with no parameters and parses the reply into a party list, a
 * unit list and an optional list of updates. Each element is built by a fresh child response that
 * reads its own dictionary through FromHash.
 */
using System.Collections.Generic;

namespace API {
    public class BattlePartiesRequest: Request {
        public override System.Collections.Generic.Dictionary<string, object> ToHash()
        {
            var ret = new System.Collections.Generic.Dictionary<string, object>();
            return ret;
        }

        public BattlePartiesRequest() {
            Endpoint = "battle_parties";
        }
    }
    public class BattlePartiesResponse: Response {
        // response
        public List<PartyResponse> Parties { get; private set; }
        public List<UserUnitResponse> Units { get; private set; }
        public List<UpdateInfoResponse> Updates { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            // Keys "a" and "b" are required lists; an empty list gives an empty collection rather
            // than null.
            Parties = new List<PartyResponse>();
            foreach (var item in ((List<object>)hash["a"])) {
                var tmpParties = new PartyResponse();
                tmpParties.FromHash((Dictionary<string, object>)item);
                Parties.Add(tmpParties);
            }
            Units = new List<UserUnitResponse>();
            foreach (var item in ((List<object>)hash["b"])) {
                var tmpUnits = new UserUnitResponse();
                tmpUnits.FromHash((Dictionary<string, object>)item);
                Units.Add(tmpUnits);
            }
            // Updates stays null on a new instance when "c" is missing, unlike the other two
            // lists.
            if (hash.ContainsKey("c")) {
                Updates = new List<UpdateInfoResponse>();
                foreach (var item in ((List<object>)hash["c"])) {
                    var tmpUpdates = new UpdateInfoResponse();
                    tmpUpdates.FromHash((Dictionary<string, object>)item);
                    Updates.Add(tmpUpdates);
                }
            }
        }
    }
}
