/*
 * Builds a campaign listing from a decoded key-value payload. After the base class reads its part,
 * each of three optional arrays under short keys is turned, element by element, into a typed
 * campaign object. Key "c" fills the luna stone list, "a" fills the quest list and "b" fills the
 * training list.
 */
using System.Collections.Generic;

namespace API
{
    public class CampaignListResponse : Response
    {
        public List<LunaStoneCampaignResponse> LunaStoneCampaigns { get; private set; }
        public List<QuestCampaignResponse> QuestCampaigns { get; private set; }
        public List<TrainingCampaignResponse> TrainingCampaigns { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            // When key "c" is absent the list stays null rather than empty, so callers must tell
            // "not sent" apart from "sent with no entries"; the same holds for "a" and "b".
            if (hash.ContainsKey("c"))
            {
                this.LunaStoneCampaigns = new List<LunaStoneCampaignResponse>();
                // Each element must be a Dictionary<string, object>; any other element type makes
                // the cast throw InvalidCastException.
                foreach (var item in (List<object>)hash["c"]) {
                    var lunastonecampaignsItem = new LunaStoneCampaignResponse();
                    lunastonecampaignsItem.FromHash((Dictionary<string, object>)item);
                    this.LunaStoneCampaigns.Add(lunastonecampaignsItem);
                }
            }
            if (hash.ContainsKey("a"))
            {
                this.QuestCampaigns = new List<QuestCampaignResponse>();
                foreach (var item in (List<object>)hash["a"]) {
                    var questcampaignsItem = new QuestCampaignResponse();
                    questcampaignsItem.FromHash((Dictionary<string, object>)item);
                    this.QuestCampaigns.Add(questcampaignsItem);
                }
            }
            if (hash.ContainsKey("b"))
            {
                this.TrainingCampaigns = new List<TrainingCampaignResponse>();
                foreach (var item in (List<object>)hash["b"]) {
                    var trainingcampaignsItem = new TrainingCampaignResponse();
                    trainingcampaignsItem.FromHash((Dictionary<string, object>)item);
                    this.TrainingCampaigns.Add(trainingcampaignsItem);
                }
            }
        }
    }
}
