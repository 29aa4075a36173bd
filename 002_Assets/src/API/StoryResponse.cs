using System.Collections.Generic;

namespace API
{
    public class StoryResponse : Response
    {
        public List<object> Backgrounds { get; private set; }
        public List<object> Bgms { get; private set; }
        public List<object> CharacterIds { get; private set; }
        public int Id { get; private set; }
        public List<StoryParagraphResponse> Paragraphs { get; private set; }
        public List<object> SoundEffects { get; private set; }
        public List<object> Voices { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Backgrounds = (List<object>)hash["a"];
            this.Bgms = (List<object>)hash["b"];
            this.CharacterIds = (List<object>)hash["c"];
            this.Id = (int)hash["d"];
            this.Paragraphs = new List<StoryParagraphResponse>();
            foreach (var item in (List<object>)hash["e"]) {
                var paragraphsItem = new StoryParagraphResponse();
                paragraphsItem.FromHash((Dictionary<string, object>)item);
                this.Paragraphs.Add(paragraphsItem);
            }
            this.SoundEffects = (List<object>)hash["f"];
            this.Voices = (List<object>)hash["g"];
        }
    }
}
