using System.Collections.Generic;

namespace API
{
    public class UserTopicResponse : Response
    {
        public int Index { get; private set; }
        public bool Mute { get; private set; }
        public TopicResponse Topic { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Index = (int)hash["a"];
            this.Mute = (bool)hash["b"];
            this.Topic = new TopicResponse();
            this.Topic.FromHash((Dictionary<string, object>)hash["c"]);
        }
    }
}
