using System.Collections.Generic;

namespace API
{
    public class SystemVoiceListResponse : Response
    {
        public List<SystemVoiceResponse> Voices { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Voices = new List<SystemVoiceResponse>();
            foreach (var item in (List<object>)hash["a"]) {
                var voicesItem = new SystemVoiceResponse();
                voicesItem.FromHash((Dictionary<string, object>)item);
                this.Voices.Add(voicesItem);
            }
        }
    }
}
