/*
 * Builds the "composite_unit" request body, with the composite type under "a", the item infos
 * under "b" and the user unit id under "c".
 */
using System.Collections.Generic;

namespace API
{
    public class CompositeUnitRequest : Request
    {
        public CompositeUnitRequest() {
            Endpoint = "composite_unit";
            // Because the list starts empty, ToHash stores an empty list rather than null. The
            // hash holds this same list instance, not a copy.
            ItemInfos = new List<object>();
        }

        public int CompositeTypeId { get; set; }
        public List<object> ItemInfos { get; set; }
        public string UserUnitId { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", CompositeTypeId);
            hash.Add("b", ItemInfos);
            hash.Add("c", UserUnitId);
            return hash;
        }
    }
}
