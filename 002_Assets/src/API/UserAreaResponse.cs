/*
 * Parses an area's progress record: the achieved bonus ids as a raw list at "a", the int at "b",
 * clear bonuses built from the list at "c", the id at "d", nested master data at "e" and the
 * status at "f". Every key is required. If one is missing, KeyNotFoundException is thrown partway
 * through, and the properties assigned before it stay set.
 */
using System.Collections.Generic;

namespace API {
    public class UserAreaResponse : Response {

        public List<object> AchievedAreaClearBonusIds { get; private set; }
        public int AchievementPersent { get; private set; }
        public List<AreaClearBonusResponse> AreaClearBonuses { get; private set; }
        public int Id { get; private set; }
        public AreaMasterDataResponse Master { get; private set; }
        public int Status { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            AchievedAreaClearBonusIds = (List<object>)hash["a"];
            AchievementPersent = (int)hash["b"];
            AreaClearBonuses = new List<AreaClearBonusResponse>();
            foreach (var h in (List<object>)hash["c"]) {
                var r = new AreaClearBonusResponse();
                r.FromHash((Dictionary<string, object>)h);
                AreaClearBonuses.Add(r);
            }
            Id = (int)hash["d"];
            Master = new AreaMasterDataResponse();
            Master.FromHash((Dictionary<string, object>)hash["e"]);
            Status = (int)hash["f"];
        }
    }
}
