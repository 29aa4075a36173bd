using System.Collections.Generic;

namespace API
{
    public class SystemVoiceListRequest : Request
    {
        public SystemVoiceListRequest() {
            Endpoint = "system_voice_list";
        }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            return hash;
        }
    }
}
