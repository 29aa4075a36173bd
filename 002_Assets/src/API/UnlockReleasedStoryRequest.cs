using System.Collections.Generic;

namespace API
{
    public class UnlockReleasedStoryRequest : Request
    {
        public UnlockReleasedStoryRequest() {
            Endpoint = "unlock_released_story";
        }

        public int StageId { get; set; }
        public int StoryId { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", StageId);
            hash.Add("b", StoryId);
            return hash;
        }
    }
}
