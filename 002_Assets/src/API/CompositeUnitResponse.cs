/*
 * Reads the result of a unit composition: the success type under "a", the updated unit under "c"
 * and a list of update entries under "b", all of them required.
 */
using System.Collections.Generic;

namespace API
{
    public class CompositeUnitResponse : Response
    {
        public int SuccessType { get; private set; }
        public UserUnitResponse UpdateUnit { get; private set; }
        public List<UpdateInfoResponse> Updates { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.SuccessType = (int)hash["a"];
            this.UpdateUnit = new UserUnitResponse();
            this.UpdateUnit.FromHash((Dictionary<string, object>)hash["c"]);
            // An empty "b" array gives an empty Updates list, while a missing or non-list "b"
            // throws.
            this.Updates = new List<UpdateInfoResponse>();
            foreach (var item in (List<object>)hash["b"]) {
                var updatesItem = new UpdateInfoResponse();
                updatesItem.FromHash((Dictionary<string, object>)item);
                this.Updates.Add(updatesItem);
            }
        }
    }
}
