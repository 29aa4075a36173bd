using System.Collections.Generic;

namespace API
{
    public class ExecuteFukubukuroRequest : Request
    {
        public ExecuteFukubukuroRequest() {
            Endpoint = "execute_fukubukuro";
        }

        public int FukubukuroId { get; set; }
        public int FukubukuroItemId { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", FukubukuroId);
            hash.Add("b", FukubukuroItemId);
            return hash;
        }
    }
}
