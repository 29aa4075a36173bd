using System.Collections.Generic;

namespace API
{
    public class TutorialCurrentRequest : Request
    {
        public TutorialCurrentRequest() {
            Endpoint = "tutorial_current";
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
