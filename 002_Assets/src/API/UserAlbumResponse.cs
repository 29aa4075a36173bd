/*
 * Parses one album's content. ContentIds is the raw list at "b" and ContentTypeId is the int at
 * "c". Each dictionary in the list at "d" becomes a FilterDataResponse.
 */
using System.Collections.Generic;

namespace API {
    public class UserAlbumResponse : Response {

        public List<object> ContentIds { get; private set; }
        public int ContentTypeId { get; private set; }
        public List<FilterDataResponse> FilterDatas { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            // The list is cast, not copied, so its elements stay untyped objects.
            ContentIds = (List<object>)hash["b"];
            ContentTypeId = (int)hash["c"];
            FilterDatas = new List<FilterDataResponse>();
            foreach (var h in (List<object>)hash["d"]) {
                var r = new FilterDataResponse();
                r.FromHash((Dictionary<string, object>)h);
                FilterDatas.Add(r);
            }
        }
    }
}
