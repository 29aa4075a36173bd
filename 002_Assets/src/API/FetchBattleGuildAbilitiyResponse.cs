using System.Collections.Generic;

namespace API
{
    public class FetchBattleGuildAbilitiyResponse : Response
    {
        public int BeginAt { get; private set; }
        public int CurrentSeconds { get; private set; }
        public int EndAt { get; private set; }
        public int Id { get; private set; }
        public int Level { get; private set; }
        public int TimeCount { get; private set; }
        public int UnitId { get; private set; }
        public string UserId { get; private set; }
        public string UserName { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.BeginAt = (int)hash["a"];
            this.CurrentSeconds = (int)hash["b"];
            this.EndAt = (int)hash["c"];
            this.Id = (int)hash["d"];
            this.Level = (int)hash["e"];
            this.TimeCount = (int)hash["f"];
            this.UnitId = (int)hash["g"];
            this.UserId = (string)hash["h"];
            this.UserName = (string)hash["i"];
        }
    }
}
