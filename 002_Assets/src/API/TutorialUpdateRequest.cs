using System.Collections.Generic;

namespace API
{
    public class TutorialUpdateRequest : Request
    {
        public TutorialUpdateRequest() {
            Endpoint = "tutorial_update";
        }

        public int TutorialStep { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", TutorialStep);
            return hash;
        }
    }
}
