using System.Collections.Generic;

namespace API
{
    public class TopicListResponse : Response
    {
        public List<TopicResponse> Topics { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Topics = new List<TopicResponse>();
            foreach (var item in (List<object>)hash["a"]) {
                var topicsItem = new TopicResponse();
                topicsItem.FromHash((Dictionary<string, object>)item);
                this.Topics.Add(topicsItem);
            }
        }
    }
}
