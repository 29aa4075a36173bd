/*
 * Reads a stamp entry from four required keys: Id from "a", AssetName from "b", Available from "c"
 * and SpriteId from "d".
 */
using System.Collections.Generic;

namespace API {
    public class UserStampResponse : Response {

        public string AssetName { get; private set; }
        public bool Available { get; private set; }
        public int Id { get; private set; }
        public int SpriteId { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            AssetName = (string)hash["b"];
            Available = (bool)hash["c"];
            Id = (int)hash["a"];
            SpriteId = (int)hash["d"];
        }
    }
}
