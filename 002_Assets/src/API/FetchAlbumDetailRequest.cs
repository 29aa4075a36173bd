using System.Collections.Generic;

namespace API
{
    public class FetchAlbumDetailRequest : Request
    {
        public FetchAlbumDetailRequest() {
            Endpoint = "fetch_album_detail";
        }

        public int ContentType { get; set; }
        public int MasterId { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", ContentType);
            hash.Add("b", MasterId);
            return hash;
        }
    }
}
