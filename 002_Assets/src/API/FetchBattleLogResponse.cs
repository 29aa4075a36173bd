using System.Collections.Generic;

namespace API
{
    public class FetchBattleLogResponse : Response
    {
        public string ColorCode { get; private set; }
        public int CreatedAt { get; private set; }
        public string Id { get; private set; }
        public string Message { get; private set; }
        public string UserName { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.ColorCode = (string)hash["a"];
            this.CreatedAt = (int)hash["b"];
            this.Id = (string)hash["c"];
            this.Message = (string)hash["d"];
            this.UserName = (string)hash["e"];
        }
    }
}
