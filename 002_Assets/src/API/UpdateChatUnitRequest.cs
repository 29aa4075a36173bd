using System.Collections.Generic;

namespace API
{
    public class UpdateChatUnitRequest : Request
    {
        public UpdateChatUnitRequest() {
            Endpoint = "update_chat_unit";
        }

        public int UnitId { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", UnitId);
            return hash;
        }
    }
}
