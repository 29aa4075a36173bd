/*
 * Takes no parameters. ToHash returns an empty dictionary, so only the user_topic_list endpoint
 * name sets this request apart.
 */
using System.Collections.Generic;

namespace API {
    public class UserTopicListRequest : Request {

        public UserTopicListRequest() {
            Endpoint = "user_topic_list";
        }

        public override Dictionary<string, object> ToHash() {
            var param = new Dictionary<string, object>();
            return param;
        }
    }
}
