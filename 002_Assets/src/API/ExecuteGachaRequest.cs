using System.Collections.Generic;

namespace API
{
    public class ExecuteGachaRequest : Request
    {
        public ExecuteGachaRequest() {
            Endpoint = "execute_gacha";
        }

        public int Count { get; set; }
        public int Id { get; set; }
        public bool IsFreeGacha { get; set; }
        public bool IsFreeReleasedExecute { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", Count);
            hash.Add("b", Id);
            hash.Add("c", IsFreeGacha);
            hash.Add("d", IsFreeReleasedExecute);
            return hash;
        }
    }
}
