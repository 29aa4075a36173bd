using System.Collections.Generic;

namespace API
{
    public class StoryParagraphResponse : Response
    {
        public string Background { get; private set; }
        public string BackgroundEffect { get; private set; }
        public string Bgm { get; private set; }
        public List<CharaStatusResponse> CharaStatuses { get; private set; }
        public int Composition { get; private set; }
        public string Effect { get; private set; }
        public string Scene { get; private set; }
        public string SoundEffect { get; private set; }
        public StoryWindowResponse Window { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Background = (string)hash["a"];
            this.BackgroundEffect = (string)hash["b"];
            this.Bgm = (string)hash["c"];
            this.CharaStatuses = new List<CharaStatusResponse>();
            foreach (var item in (List<object>)hash["d"]) {
                var charaStatusesItem = new CharaStatusResponse();
                charaStatusesItem.FromHash((Dictionary<string, object>)item);
                this.CharaStatuses.Add(charaStatusesItem);
            }
            this.Composition = (int)hash["e"];
            this.Effect = (string)hash["f"];
            this.Scene = (string)hash["g"];
            this.SoundEffect = (string)hash["h"];
            if (hash.ContainsKey("i"))
            {
                this.Window = new StoryWindowResponse();
                this.Window.FromHash((Dictionary<string, object>)hash["i"]);
            }
        }
    }
}
