/*
 * Reads the migration check result. The flag under "a" is required, while the client id under "b"
 * is optional and stays null when absent.
 */
using System.Collections.Generic;

namespace API
{
    public class CheckMigrationResponse : Response
    {
        public bool CanMigrate { get; private set; }
        public string ClientId { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.CanMigrate = (bool)hash["a"];
            if (hash.ContainsKey("b"))
            {
                this.ClientId = (string)hash["b"];
            }
        }
    }
}
