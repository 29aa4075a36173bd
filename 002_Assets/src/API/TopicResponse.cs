using System.Collections.Generic;

namespace API
{
    public class TopicResponse : Response
    {
        public int DataId { get; private set; }
        public int Follower { get; private set; }
        public TopicGenreResponse Genre { get; private set; }
        public int Id { get; private set; }
        public bool IsFollow { get; private set; }
        public List<TopicMessageResponse> Messages { get; private set; }
        public string Name { get; private set; }
        public int OrderNum { get; private set; }
        public string ShortName { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.DataId = (int)hash["a"];
            this.Follower = (int)hash["b"];
            this.Genre = new TopicGenreResponse();
            this.Genre.FromHash((Dictionary<string, object>)hash["c"]);
            this.Id = (int)hash["d"];
            this.IsFollow = (bool)hash["e"];
            if (hash.ContainsKey("f"))
            {
                this.Messages = new List<TopicMessageResponse>();
                foreach (var item in (List<object>)hash["f"]) {
                    var messagesItem = new TopicMessageResponse();
                    messagesItem.FromHash((Dictionary<string, object>)item);
                    this.Messages.Add(messagesItem);
                }
            }
            this.Name = (string)hash["g"];
            this.OrderNum = (int)hash["h"];
            this.ShortName = (string)hash["i"];
        }
    }
}
