using System.Collections.Generic;

namespace API
{
    public class TopicMessageResponse : Response
    {
        public bool Broadcast { get; private set; }
        public int CreatedAt { get; private set; }
        public string Id { get; private set; }
        public string Message { get; private set; }
        public bool Stamp { get; private set; }
        public int StampId { get; private set; }
        public int UnitId { get; private set; }
        public string UserId { get; private set; }
        public string UserName { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Broadcast = (bool)hash["a"];
            this.CreatedAt = (int)hash["b"];
            this.Id = (string)hash["c"];
            if (hash.ContainsKey("d"))
            {
                this.Message = (string)hash["d"];
            }
            this.Stamp = (bool)hash["e"];
            if (hash.ContainsKey("f"))
            {
                this.StampId = (int)hash["f"];
            }
            this.UnitId = (int)hash["g"];
            this.UserId = (string)hash["h"];
            this.UserName = (string)hash["i"];
        }
    }
}
