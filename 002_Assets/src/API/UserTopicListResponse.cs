using System.Collections.Generic;

namespace API
{
    public class UserTopicListResponse : Response
    {
        public List<UserTopicResponse> UserTopics { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.UserTopics = new List<UserTopicResponse>();
            foreach (var item in (List<object>)hash["a"]) {
                var userTopicsItem = new UserTopicResponse();
                userTopicsItem.FromHash((Dictionary<string, object>)item);
                this.UserTopics.Add(userTopicsItem);
            }
        }
    }
}
