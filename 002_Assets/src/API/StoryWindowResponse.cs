using System.Collections.Generic;

namespace API
{
    public class StoryWindowResponse : Response
    {
        public string Text { get; private set; }
        public int TextSize { get; private set; }
        public int Type { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Text = (string)hash["a"];
            this.TextSize = (int)hash["b"];
            this.Type = (int)hash["c"];
        }
    }
}
