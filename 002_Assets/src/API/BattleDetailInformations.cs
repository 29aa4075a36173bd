/*
 * Turns a decoded server hash into typed battle detail data: a list of arts, one party and a list
 * of units. Each is built by creating the child response and calling its own FromHash on the
 * nested dictionary.
 */
using System.Collections.Generic;

namespace API {
    public class BattleDetailInformationsResponse: Response {
        // response
        public List<BattleDetailArtsResponse> Arts { get; private set; }
        public PartyResponse Party { get; private set; }
        public List<UserUnitResponse> Units { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            Arts = new List<BattleDetailArtsResponse>();
            // Key "a" is required and must hold a List<object> of dictionaries; an empty list
            // yields an empty Arts list, while a missing key throws KeyNotFoundException.
            foreach (var item in ((List<object>)hash["a"])) {
                var tmpArts = new BattleDetailArtsResponse();
                tmpArts.FromHash((Dictionary<string, object>)item);
                Arts.Add(tmpArts);
            }
            Party = new PartyResponse();
            Party.FromHash((Dictionary<string, object>)hash["b"]);
            Units = new List<UserUnitResponse>();
            foreach (var item in ((List<object>)hash["c"])) {
                var tmpUnits = new UserUnitResponse();
                tmpUnits.FromHash((Dictionary<string, object>)item);
                Units.Add(tmpUnits);
            }
        }
    }
}
