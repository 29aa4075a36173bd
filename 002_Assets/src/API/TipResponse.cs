using System.Collections.Generic;

namespace API
{
    public class TipResponse : Response
    {
        public int Category { get; private set; }
        public int Id { get; private set; }
        public string Message { get; private set; }
        public string Title { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Category = (int)hash["a"];
            this.Id = (int)hash["b"];
            this.Message = (string)hash["c"];
            this.Title = (string)hash["d"];
        }
    }
}
