/*
 * Reads one background music entry, and all seven keys are required. Battle and Home come from "e"
 * and "f", while Id and Name come from "c" and "d", so assignment order does not follow letter
 * order. SortOrder comes from "g".
 */
using System.Collections.Generic;

namespace API {
    public class UserBgMusicResponse : Response {

        public string AssetName { get; private set; }
        public bool Available { get; private set; }
        public bool Battle { get; private set; }
        public bool Home { get; private set; }
        public int Id { get; private set; }
        public string Name { get; private set; }
        public int SortOrder { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            AssetName = (string)hash["a"];
            Available = (bool)hash["b"];
            Battle = (bool)hash["e"];
            Home = (bool)hash["f"];
            Id = (int)hash["c"];
            Name = (string)hash["d"];
            SortOrder = (int)hash["g"];
        }
    }
}
