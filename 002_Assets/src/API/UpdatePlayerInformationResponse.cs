/*
 * Reads the required value at "a" into NameUpdatableAt. The stored object must be a boxed int, or
 * the unboxing cast throws InvalidCastException.
 */
using System.Collections.Generic;

namespace API {
    public class UpdatePlayerInformationResponse : Response {

        public int NameUpdatableAt { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            NameUpdatableAt = (int)hash["a"];
        }
    }
}
