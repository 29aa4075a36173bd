using System.Collections.Generic;

namespace API
{
    public class TutorialCurrentResponse : Response
    {
        public List<SimpleMessageParagraphResponse> Messages { get; private set; }
        public int TutorialStep { get; private set; }
        public List<UserUnitResponse> Units { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Messages = new List<SimpleMessageParagraphResponse>();
            foreach (var item in (List<object>)hash["a"]) {
                var messagesItem = new SimpleMessageParagraphResponse();
                messagesItem.FromHash((Dictionary<string, object>)item);
                this.Messages.Add(messagesItem);
            }
            this.TutorialStep = (int)hash["b"];
            this.Units = new List<UserUnitResponse>();
            foreach (var item in (List<object>)hash["c"]) {
                var unitsItem = new UserUnitResponse();
                unitsItem.FromHash((Dictionary<string, object>)item);
                this.Units.Add(unitsItem);
            }
        }
    }
}
