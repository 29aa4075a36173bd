using System.Collections.Generic;

namespace API
{
    public class StartDashAchievementListRequest : Request
    {
        public StartDashAchievementListRequest() {
            Endpoint = "start_dash_achievement_list";
        }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            return hash;
        }
    }
}
