using System.Collections.Generic;

namespace API
{
    public class TopicGenreResponse : Response
    {
        public int Id { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Id = (int)hash["a"];
        }
    }
}
