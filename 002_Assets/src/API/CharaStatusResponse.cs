/*
 * Decodes one character's display state from a payload that mixes nested sub-objects and plain
 * values. Keys "b", "d", "g" and "h" are required and throw KeyNotFoundException if absent. The
 * other keys are optional and leave their property at its default. Each nested value is passed to
 * the matching response type's own FromHash.
 */
using System.Collections.Generic;

namespace API
{
    public class CharaStatusResponse : Response
    {
        public BalloonResponse Balloon { get; private set; }
        public string CharacterId { get; private set; }
        public CharaEmotionResponse Emotion { get; private set; }
        public string FaceId { get; private set; }
        public CharaLabelResponse Label { get; private set; }
        public string Motion { get; private set; }
        public CharaPositionResponse Position { get; private set; }
        public string State { get; private set; }
        public int TurnOver { get; private set; }
        public string Voice { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            // Balloon stays null when "a" is missing, so readers must null-check it; the same
            // applies to Emotion and Label.
            if (hash.ContainsKey("a"))
            {
                this.Balloon = new BalloonResponse();
                this.Balloon.FromHash((Dictionary<string, object>)hash["a"]);
            }
            this.CharacterId = (string)hash["b"];
            if (hash.ContainsKey("c"))
            {
                this.Emotion = new CharaEmotionResponse();
                this.Emotion.FromHash((Dictionary<string, object>)hash["c"]);
            }
            this.FaceId = (string)hash["d"];
            if (hash.ContainsKey("e"))
            {
                this.Label = new CharaLabelResponse();
                this.Label.FromHash((Dictionary<string, object>)hash["e"]);
            }
            if (hash.ContainsKey("f"))
            {
                this.Motion = (string)hash["f"];
            }
            // Unlike the other nested objects, Position is always created, and "g" must hold a
            // Dictionary<string, object>.
            this.Position = new CharaPositionResponse();
            this.Position.FromHash((Dictionary<string, object>)hash["g"]);
            this.State = (string)hash["h"];
            // Without "i", TurnOver stays 0, which cannot be told apart from a 0 that was sent.
            if (hash.ContainsKey("i"))
            {
                this.TurnOver = (int)hash["i"];
            }
            if (hash.ContainsKey("j"))
            {
                this.Voice = (string)hash["j"];
            }
        }
    }
}
