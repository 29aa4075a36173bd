/*
 * A key/value pair that the item responses collect into their Updates lists. Key is a required
 * string at "a". Value holds the object at "b" unconverted, so readers must cast it themselves.
 */
using System.Collections.Generic;

namespace API {
    public class UpdateInfoResponse : Response {

        public string Key { get; private set; }
        public object Value { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            Key = (string)hash["a"];
            Value = hash["b"];
        }
    }
}
