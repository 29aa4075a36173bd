/*
 * Reads a realm choice result from a required boolean under "a" and a required array under "b",
 * decoding each array element into an update entry. An empty array yields an empty list, and a
 * missing "b" throws KeyNotFoundException.
 */
using System.Collections.Generic;

namespace API
{
    public class ChoiceRealmResponse : Response
    {
        public bool Result { get; private set; }
        public List<UpdateInfoResponse> Updates { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Result = (bool)hash["a"];
            this.Updates = new List<UpdateInfoResponse>();
            foreach (var item in (List<object>)hash["b"]) {
                var updatesItem = new UpdateInfoResponse();
                updatesItem.FromHash((Dictionary<string, object>)item);
                this.Updates.Add(updatesItem);
            }
        }
    }
}
