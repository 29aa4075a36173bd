/*
 * Reads the stage setup for a battle: a background name and mask id that must be present, plus
 * optional music, stage id and stage name.
 */
using System.Collections.Generic;

namespace API {
    public class BattleStageResponse: Response {
        // response
        public string BattleBg { get; private set; }
        public string BattleBgm { get; private set; }
        public string BossBgm { get; private set; }
        public int MaskId { get; private set; }
        public int StageId { get; private set; }
        public string StageName { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            BattleBg = (string)hash["a"];
            // Optional strings stay null when absent and a missing "e" leaves StageId at 0 on a
            // new instance, while keys "a" and "d" must exist or the indexer throws
            // KeyNotFoundException.
            if (hash.ContainsKey("b")) {
                BattleBgm = (string)hash["b"];
            }
            if (hash.ContainsKey("c")) {
                BossBgm = (string)hash["c"];
            }
            MaskId = (int)hash["d"];
            if (hash.ContainsKey("e")) {
                StageId = (int)hash["e"];
            }
            if (hash.ContainsKey("f")) {
                StageName = (string)hash["f"];
            }
        }
    }
}
