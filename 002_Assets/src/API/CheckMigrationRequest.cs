/*
 * Builds the body for the "check_migration" endpoint, with the device type under key "a" and the
 * platform id under "b"; a null PlatformId is still added, as a null value.
 */
using System.Collections.Generic;

namespace API
{
    public class CheckMigrationRequest : Request
    {
        public CheckMigrationRequest() {
            Endpoint = "check_migration";
        }

        public int DeviceTypeId { get; set; }
        public string PlatformId { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", DeviceTypeId);
            hash.Add("b", PlatformId);
            return hash;
        }
    }
}
