using System.Collections.Generic;

namespace API
{
    public class WaveResponse : Response
    {
        public List<SimpleMessageParagraphResponse> BeforeStory { get; private set; }
        public int Type { get; private set; }
        public List<WaveEnemyInfoResponse> WaveEnemyInfos { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            if (hash.ContainsKey("a"))
            {
                this.BeforeStory = new List<SimpleMessageParagraphResponse>();
                foreach (var item in (List<object>)hash["a"]) {
                    var beforeStoryItem = new SimpleMessageParagraphResponse();
                    beforeStoryItem.FromHash((Dictionary<string, object>)item);
                    this.BeforeStory.Add(beforeStoryItem);
                }
            }
            this.Type = (int)hash["b"];
            this.WaveEnemyInfos = new List<WaveEnemyInfoResponse>();
            foreach (var item in (List<object>)hash["c"]) {
                var waveEnemyInfosItem = new WaveEnemyInfoResponse();
                waveEnemyInfosItem.FromHash((Dictionary<string, object>)item);
                this.WaveEnemyInfos.Add(waveEnemyInfosItem);
            }
        }
    }
}
