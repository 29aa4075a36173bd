using System.Collections.Generic;

namespace API
{
    public class UpdateChatUnitResponse : Response
    {
        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
        }
    }
}
