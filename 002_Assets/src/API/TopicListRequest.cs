using System.Collections.Generic;

namespace API
{
    public class TopicListRequest : Request
    {
        public TopicListRequest() {
            Endpoint = "topic_list";
        }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            return hash;
        }
    }
}
