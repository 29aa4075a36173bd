using System.Collections.Generic;

namespace API
{
    public class TutorialUpdateResponse : Response
    {
        public int TutorialStep { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.TutorialStep = (int)hash["a"];
        }
    }
}
