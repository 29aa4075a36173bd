/*
 * Reads the shared status payload: a nested badge object, three update or review flags, an
 * optional notification list and the server time. Every key except "f" is required and throws
 * KeyNotFoundException when missing.
 */
using System.Collections.Generic;

namespace API
{
    public class CommonResponse : Response
    {
        public BadgeResponse Badge { get; private set; }
        public bool IsClientUpdate { get; private set; }
        public bool IsReviewVersion { get; private set; }
        public bool IsServerUpdate { get; private set; }
        public List<NotificationResponse> Notifications { get; private set; }
        public int ServerTime { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Badge = new BadgeResponse();
            this.Badge.FromHash((Dictionary<string, object>)hash["a"]);
            this.IsClientUpdate = (bool)hash["b"];
            this.IsReviewVersion = (bool)hash["c"];
            this.IsServerUpdate = (bool)hash["d"];
            // Notifications stays null when "f" is absent, whereas an empty array gives an empty
            // list.
            if (hash.ContainsKey("f"))
            {
                this.Notifications = new List<NotificationResponse>();
                foreach (var item in (List<object>)hash["f"]) {
                    var notificationsItem = new NotificationResponse();
                    notificationsItem.FromHash((Dictionary<string, object>)item);
                    this.Notifications.Add(notificationsItem);
                }
            }
            // ServerTime comes from "e" even though it is read after "f", because the read order
            // does not follow the key letters.
            this.ServerTime = (int)hash["e"];
        }
    }
}
