using System.Collections.Generic;

namespace API
{
    public class SystemVoiceResponse : Response
    {
        public int Id { get; private set; }
        public string Name { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Id = (int)hash["a"];
            this.Name = (string)hash["b"];
        }
    }
}
