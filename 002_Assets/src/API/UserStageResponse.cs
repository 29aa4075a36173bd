/*
 * Parses one stage's state. The required parts are Id at "a", a nested StageMasterDataResponse at
 * "b", Status at "d" and the raw StatusMap dictionary at "e". Optional score, daily host clear and
 * NPC data come from "c" and "f" to "j". Each optional key is guarded separately, so a stage
 * without them keeps null lists and strings and zero ints.
 */
using System.Collections.Generic;

namespace API {
    public class UserStageResponse : Response {

        public List<object> AchievedScoreBonusIds { get; private set; }
        public int BestScore { get; private set; }
        public string BestScoreRank { get; private set; }
        public int DailyHostClearCount { get; private set; }
        public int DailyHostClearedAt { get; private set; }
        public int Id { get; private set; }
        public StageMasterDataResponse Master { get; private set; }
        public List<NonPlayerCharacterResponse> NpcList { get; private set; }
        public int Status { get; private set; }
        public Dictionary<string, object> StatusMap { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            if (hash.ContainsKey("f")) {
                AchievedScoreBonusIds = (List<object>)hash["f"];
            }
            if (hash.ContainsKey("g")) {
                BestScore = (int)hash["g"];
            }
            if (hash.ContainsKey("h")) {
                BestScoreRank = (string)hash["h"];
            }
            if (hash.ContainsKey("i")) {
                DailyHostClearCount = (int)hash["i"];
            }
            if (hash.ContainsKey("j")) {
                DailyHostClearedAt = (int)hash["j"];
            }
            Id = (int)hash["a"];
            Master = new StageMasterDataResponse();
            Master.FromHash((Dictionary<string, object>)hash["b"]);
            if (hash.ContainsKey("c")) {
                // NpcList is created only when "c" exists and otherwise stays null. A present but
                // empty list gives an empty NpcList, so the two cases can be told apart.
                NpcList = new List<NonPlayerCharacterResponse>();
                foreach (var h in (List<object>)hash["c"]) {
                    var r = new NonPlayerCharacterResponse();
                    r.FromHash((Dictionary<string, object>)h);
                    NpcList.Add(r);
                }
            }
            Status = (int)hash["d"];
            // StatusMap is the payload's own dictionary object, cast rather than copied.
            StatusMap = (Dictionary<string, object>)hash["e"];
        }
    }
}
