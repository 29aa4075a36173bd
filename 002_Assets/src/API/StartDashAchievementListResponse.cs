using System.Collections.Generic;

namespace API
{
    public class StartDashAchievementListResponse : Response
    {
        public List<StartDashAchievementResponse> Achievements { get; private set; }
        public int CurrentStepId { get; private set; }
        public List<object> ReceiveBonusArchivementIds { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Achievements = new List<StartDashAchievementResponse>();
            foreach (var item in (List<object>)hash["a"]) {
                var achievementsItem = new StartDashAchievementResponse();
                achievementsItem.FromHash((Dictionary<string, object>)item);
                this.Achievements.Add(achievementsItem);
            }
            this.CurrentStepId = (int)hash["b"];
            this.ReceiveBonusArchivementIds = (List<object>)hash["c"];
        }
    }
}
